using System.Windows.Forms;

namespace SimTargetExecutor
{
    /// <summary>
    /// The designer's settings tab, holding the settings control and Apply; it is not itself a
    /// settings item.
    /// </summary>
    class UiItemDetailsPageSettings : UiItemDetailsPage
    {
        public UiItemDetailsPageSettings(string title, TabPage page, CSimCoreHandleEvent simCoreHandleEventDelegate)
            : base(new simUiItemData(), title, page, simCoreHandleEventDelegate)
        {
        }
    }
}
