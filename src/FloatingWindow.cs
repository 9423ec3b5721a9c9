using System.Drawing;
using System.Windows.Forms;

namespace SimTargetExecutor
{
    /// <summary>
    /// Form used for a panel that has been floated out of the main window; its context menu and
    /// close handling are redirected here.
    /// </summary>
    class FloatingWindow : Form
    {
        public FloatingWindow(string name)
        {
            InitializeComponent();
            this.Text = name;
        }

        public override ContextMenu ContextMenu
        {
            set
            {
                // A fresh menu is built and the items cloned, because a MenuItem can belong to
                // only one menu; the caller's menu keeps its own items.
                base.ContextMenu = new ContextMenu();
                base.ContextMenu.Tag = UiItemDetailsPage.FromForm(this);
                foreach (MenuItem menuItem in value.MenuItems)
                {
                    base.ContextMenu.MenuItems.Add(menuItem.CloneMenu());
                }
            }
            get
            {
                return base.ContextMenu;
            }
        }
        /// <summary>
        /// Intercepts WM_RBUTTONUP so the menu is tagged with this window before it opens; WM_CLOSE
        /// is left to the base form, which raises the closing events once and stays open if a
        /// handler cancels.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case 0x0205:
                    // Copies this window's Tag onto the menu so menu handlers can tell which
                    // floating window was clicked.
                    this.ContextMenu.Tag = this.Tag;
                    break;
            }
            base.WndProc(ref m);
        }
        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Text = "FloatingWindow";
        }

        #endregion
    }
}
