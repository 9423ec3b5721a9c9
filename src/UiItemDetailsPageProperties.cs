using System.Windows.Forms;

namespace SimTargetExecutor
{
    /// <summary>
    /// The designer's properties tab, whose panel the core draws the device details into.
    /// </summary>
    class UiItemDetailsPageProperties : UiItemDetailsPage
    {
        public UiItemDetailsPageProperties(string title, TabPage page)
            : base(new simUiItemData(), title, page, null)
        {
        }
    }
}
