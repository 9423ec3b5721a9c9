using System.Windows.Forms;

namespace SimTargetExecutor
{
    /// <summary>
    /// An item shown as a page: its TabPage, an OuterPanel that holds the page's content and moves
    /// between the page and a floating window, and the item's state as the panel sees it.
    /// </summary>
    class UiItemDetailsPage : UiItemDetails
    {
        #region 字段

        private static TabPage _lastSettingsPage;

        private TabPage _page;
        private Panel _outerPanel;
        private FloatingWindow _form;
        private CSimCoreHandleEvent _simCoreHandleEventDelegate;
        private uint _eventId;
        private bool _visible;
        private bool _floating;
        private bool _active;

        #endregion

        #region 构造函数

        /// <summary>
        /// A page for an item that the core announced; a TabPage named after the item is made
        /// when page is null.
        /// </summary>
        public UiItemDetailsPage(simUiItemData inData, TabPage page, CSimCoreHandleEvent simCoreHandleEventDelegate)
            : this(inData, inData.name, page ?? new TabPage(), simCoreHandleEventDelegate)
        {
            _page.Text = inData.name;
        }

        /// <summary>
        /// Wraps page: its controls move into the OuterPanel, which fills it; title is the caption
        /// of the floating window.
        /// </summary>
        protected UiItemDetailsPage(simUiItemData inData, string title, TabPage page, CSimCoreHandleEvent simCoreHandleEventDelegate)
            : base(inData)
        {
            _page = page;
            _eventId = inData.eventId;
            _simCoreHandleEventDelegate = simCoreHandleEventDelegate;
            _form = new FloatingWindow(title);

            _outerPanel = new Panel();
            _outerPanel.Size = page.ClientSize;
            while (page.Controls.Count > 0)
            {
                _outerPanel.Controls.Add(page.Controls[0]);
            }
            _outerPanel.Dock = DockStyle.Fill;
            page.Controls.Add(_outerPanel);
        }

        #endregion

        #region 属性

        /// <summary>
        /// The settings page that was activated last.
        /// </summary>
        public static TabPage LastSettingsPage
        {
            get
            {
                return _lastSettingsPage;
            }
        }

        public TabPage Page
        {
            get
            {
                return _page;
            }
        }

        public Panel OuterPanel
        {
            get
            {
                return _outerPanel;
            }
        }

        public Form Form
        {
            get
            {
                return _form;
            }
        }

        /// <summary>
        /// The id the page tells the core about; the settings container takes the selected
        /// settings item's id.
        /// </summary>
        public uint EventId
        {
            get
            {
                return _eventId;
            }
            set
            {
                _eventId = value;
            }
        }

        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
            }
        }

        public bool Floating
        {
            get
            {
                return _floating;
            }
            set
            {
                _floating = value;
            }
        }

        public bool VisibleAndInTab
        {
            get
            {
                return _visible && !_floating;
            }
        }

        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
            }
        }

        #endregion

        #region 查找

        public static UiItemDetailsPage FromTabPage(TabPage page)
        {
            return page == null ? null : Find<UiItemDetailsPage>(item => item._page == page);
        }

        public static UiItemDetailsPage FromForm(Form form)
        {
            return Find<UiItemDetailsPage>(item => item._form == form);
        }

        /// <summary>
        /// Finds the page by the id that the core announced it with, not by EventId.
        /// </summary>
        public static new UiItemDetailsPage FromEventId(uint eventId)
        {
            return FromEventId<UiItemDetailsPage>(eventId);
        }

        #endregion

        #region 激活与停用

        /// <summary>
        /// Tells the core that the item is active, with the OuterPanel's window handle.
        /// </summary>
        public void Activate()
        {
            _active = true;
            if (IsSettings)
            {
                _lastSettingsPage = _page;
            }
            _simCoreHandleEventDelegate((uint)SimTargetExecutor.EventId.SIMCORE_EVT_UIITEM_ACTIVE, _eventId, 0,
                new uint[] { (uint)(int)_outerPanel.Handle }, sizeof(uint), null, 0);
        }

        /// <summary>
        /// Tells the core that the item is inactive, with the deactivation or reset type, and
        /// returns the core's answer.
        /// </summary>
        public uint Deactivate(uint type)
        {
            return _simCoreHandleEventDelegate((uint)SimTargetExecutor.EventId.SIMCORE_EVT_UIITEM_INACTIVE, _eventId, 0,
                new uint[] { type }, sizeof(uint), null, 0);
        }

        #endregion

        /// <summary>
        /// Moves the OuterPanel into the floating window when Floating, back into the page otherwise.
        /// </summary>
        public void FloatOrDockWindow()
        {
            if (_floating)
            {
                _form.ClientSize = _outerPanel.Size;
                _form.Controls.Add(_outerPanel);
            }
            else
            {
                _page.Controls.Add(_outerPanel);
            }
        }
    }
}
