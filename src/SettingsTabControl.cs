using System.Windows.Forms;

namespace SimTargetExecutor
{
    /// <summary>
    /// Tab control of the settings items; the designer makes it owner-drawn, so it draws each tab's
    /// caption itself.
    /// </summary>
    class SettingsTabControl : TabControl
    {
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            TextRenderer.DrawText(e.Graphics, this.TabPages[e.Index].Text, e.Font, e.Bounds, e.ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }
}
