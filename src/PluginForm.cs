/*
 * Builds the main plugin window and ties it to the simulator core through three delegates given to
 * the constructor. The window has a properties tab and a settings tab; the settings tab holds its
 * own inner tab strip and an apply button. The constructor hands the core the properties panel
 * handle and the command line, then registers native callbacks. UI item events from the core then
 * create and remove settings pages, debugging pages and buttons, which are kept in AllTabs,
 * AllPages and _uiButtons. AllTabs decides, in sub-group order, which tabs ShowDisplayedTabs puts
 * on the main strip. Moving away from an active settings page first asks the core to deactivate
 * it, and the move is cancelled if the core refuses. Pages can float in their own forms or dock as
 * tabs, and closing a floating form only hides it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SimTargetExecutor
{
    /// <summary>
    /// PluginForm  本类构建主面板，如（属性、信息面板，设置菜单、应用按钮）并提供事件查找、处理菜单功能
    /// </summary>
    public class PluginForm : Form
    {
        #region 字段

        // We have to keep a pointer to the delegate so it doesn't get garbage collected,
        // or the pointer to the function will become invalid.
        private UiItemEventHandlerDelegate _uiItemDelegate;
        /// <summary>
        /// Like _uiItemDelegate, these hold delegates whose function pointers were given to the
        /// core; _processingDelegate is registered for both the processing and the idle event.
        /// </summary>
        private UInt32EventHandlerDelegate _finalAppEndDelegate;
        private UInt32EventHandlerDelegate _processingDelegate;
        /// <summary>
        /// Core entry points from the constructor: registration, plain event dispatch (also handed
        /// to the settings and item pages), and the batched event call used by InitWindowHandle.
        /// </summary>
        private CSimCoreRegister _simCoreRegisterDelegate;
        private CSimCoreHandleEvent _simCoreHandleEventDelegate;
        private CSimCoreHandleSimEvent _simCoreHandleSimEventDelegate;

        /// <summary>
        /// Candidate tabs for the main strip, kept grouped by sub-group id; ShowDisplayedTabs shows
        /// only those whose page reports VisibleAndInTab.
        /// </summary>
        private List<TabPage> _allTabs = new List<TabPage>();
        /// <summary>
        /// Every page created for a debugging or settings item, in arrival order; a page is removed
        /// again when its item is removed.
        /// </summary>
        private List<TabPage> _allPages = new List<TabPage>();
        /// <summary>
        /// One button for each UI item event id seen; FloatWindow matches buttons by name.
        /// </summary>
        private List<UiItemDetailsButton> _uiButtons = new List<UiItemDetailsButton>();

        /// <summary>
        /// Shared settings page wrapping settingsTabPage; its EventId follows whichever inner
        /// settings tab is selected.
        /// </summary>
        UiItemDetailsPage _uiItemDetailsPageSettings;
        UiItemDetailsPage _uiItemDetailsPageProperties;

        #endregion

        #region 属性
       
        private System.ComponentModel.IContainer components;
        private TabControl mainTabControl;
        private TabPage settingsTabPage;
        private TabPage propertiesTabPage;
        private SettingsTabControl settingsTabControl;
        private Panel settingsButtonsPanel;
        protected List<TabPage> AllTabs
        {
            get
            {
                return _allTabs;
            }
        }
        /// <summary>
        /// 获取设备支持功能的所有页面
        /// </summary>
        public List<TabPage> AllPages
        {
            get
            {
                return _allPages;
            }
        }
        /// <summary>
        /// Skips null and empty names; a new list is built on each read.
        /// </summary>
        public List<string> ButtonNames
        {
            get
            {
                List<string> res = new List<string>();

                foreach (UiItemDetailsButton b in _uiButtons)
                {
                    if (b.Name != null && b.Name != string.Empty)
                        res.Add(b.Name);
                }
                return res;
            }
        }
        private Button applyButton;
        #endregion
        #region 构造函数
        public PluginForm(CSimCoreRegister simcoreRegisterDelegate, CSimCoreHandleEvent simcoreHandleEventDelegate, CSimCoreHandleSimEvent simcoreHandleSimEventDelegate)
        {

            // This call is required by the Windows Form Designer.
            InitializeComponent();

            // Remove all the tabs so that they will be added in the correct order later
            mainTabControl.TabPages.Remove(this.settingsTabPage);
            mainTabControl.TabPages.Remove(this.propertiesTabPage);
            // Store references to the simcore events
            _simCoreHandleEventDelegate = simcoreHandleEventDelegate;
            _simCoreHandleSimEventDelegate = simcoreHandleSimEventDelegate;

            //settings and properties tabs when created may not yet have their window hande, this causes problem with events like UiItemActive vs UiItemInactive which causes invisble coverage error.
            //chage from TabPage.Handle to Panel.Handle, we create the panels uppon loading of the tabs.
            _uiItemDetailsPageProperties = new UiItemDetailsPageProperties("设备详细信息", propertiesTabPage);
            // InitWindowHandle reads the properties page's outer panel, so both pages are created
            // before it runs; callbacks are registered last, once the core has the panel handle.
            _uiItemDetailsPageSettings = new UiItemDetailsPageSettings("设置", settingsTabPage, simcoreHandleEventDelegate);
            // The shared settings page's floating form is also only hidden when closed.
            _uiItemDetailsPageSettings.Form.Closing += new System.ComponentModel.CancelEventHandler(ToolsFormClosing);

            // Goes through the same filter as item pages, so settings pages and pages already
            // listed are not added.
            AddToAllTabs(this.settingsTabPage);
            _simCoreRegisterDelegate = simcoreRegisterDelegate;

            // Skin and output parents are passed as zero, so only the properties panel handle is
            // real; the core's result is not checked.
            this.InitWindowHandle(IntPtr.Zero, _uiItemDetailsPageProperties.OuterPanel.Handle, IntPtr.Zero); 
            this.RegisterForSimulatorEvents();
        }
        #endregion
        public void ShowDisplayedTabs(TabPage selectThisTab)
        {
            // Rebuilding the strip selects nothing: under Mono adding the first tab raises Selected,
            // which would come back here without end.
            this.mainTabControl.Selected -= new System.Windows.Forms.TabControlEventHandler(this.MainTabControl_Selected);
            this.mainTabControl.TabPages.Clear();
            // Rebuilds the strip in AllTabs order, so the sub-group grouping carries over to the
            // visible tabs.
            for (int i = 0; i != this.AllTabs.Count;i++ )
            {
                if (UiItemDetailsPage.FromTabPage(this.AllTabs[i]).VisibleAndInTab)
                {
                    this.mainTabControl.TabPages.Add(this.AllTabs[i]);
                }
            }
            this.mainTabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.MainTabControl_Selected);
            // Selecting after the handler is re-attached means MainTabControl_Selected runs for
            // this tab and activates its page.
            if (selectThisTab != null)
            {
                this.mainTabControl.SelectedIndex = this.mainTabControl.TabPages.IndexOf(selectThisTab);
            }
        }

        #region 窗口初始化
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Processes pending window messages before the settings page is floated or docked and
            // the first inner settings tab is selected.
            Application.DoEvents();
            
            FloatOrDockWindow(_uiItemDetailsPageSettings);

            // Select first settings tab
            if (this.settingsTabControl.TabCount > 0)
            {
                this.SelectSettingsTab(this.settingsTabControl.TabPages[0]);
            }
            // Refresh the form
            this.Refresh();
        }

        /// <summary>
        /// Creates only the designer controls; no detail pages, core delegates or callbacks are set
        /// up.
        /// </summary>
        private PluginForm()
        {
            InitializeComponent();
        }
        #endregion
        #region 事件注册
      
        private void RegisterForSimulatorEvents()
        {
            // Without a register delegate, no callbacks are set up and the form never hears of UI
            // items, processing state or application end.
            if (_simCoreRegisterDelegate != null)
            {
                // Register for UiItem Changed events
                _simCoreRegisterDelegate(0, (uint)GROUP_ID.CLSID_UiItemGroupId, Marshal.GetFunctionPointerForDelegate(_uiItemDelegate = new UiItemEventHandlerDelegate(this.OnUiItemEvent)), true);

                // Register for other simulator events
                _simCoreRegisterDelegate(0, (uint)EventId.SIMCORE_EVT_SIM_FINALEND, Marshal.GetFunctionPointerForDelegate(_finalAppEndDelegate = new UInt32EventHandlerDelegate(OnFinalAppEndEvent)), true);
                // The field is assigned inside the call, so the delegate is stored before its
                // pointer reaches the core.
                _simCoreRegisterDelegate(0, (uint)EventId.SIMCORE_EVT_SIM_PROCESSING, Marshal.GetFunctionPointerForDelegate(_processingDelegate = new UInt32EventHandlerDelegate(OnSimulatorProcessingEvent)), true);
                // Idle reuses the processing delegate; OnSimulatorProcessingEvent tells the two
                // events apart by dwId.
                _simCoreRegisterDelegate(0, (uint)EventId.SIMCORE_EVT_SIM_IDLE, Marshal.GetFunctionPointerForDelegate(_processingDelegate), true);
            }
        }
        #endregion
        #region UI操作
        #region Add To All Tabs For The Tools Menu
        private void AddToAllTabs(TabPage page)
        {
            // The IndexOf check keeps a page offered twice at its first position.
            if (!UiItemDetails.IsSettingsPage(page) && AllTabs.IndexOf(page) == -1)
            {
                this.AllTabs.Insert(AllTabsInsertionPointForThisSubGroup(page), page);
            }
        }

        /// <summary>
        /// Returns the index just after the last tab of this page's sub-group, or the end of the
        /// list if the group is absent or last. Example: groups [A, A, B] and a new A page gives 2,
        /// so it is inserted after the two A tabs.
        /// </summary>
        private int AllTabsInsertionPointForThisSubGroup(TabPage page)
        {
            UiItemDetailsPage thisPage = UiItemDetailsPage.FromTabPage(page);
            int index;
            bool finishedThisSubGroup = false;

            // Scans until the first tab of another group that follows a tab of this group.
            // Example: groups [A, B, A] and a new A page stop at index 1, after the first run of
            // A. With no A at all, the loop runs to Count and the page goes last.
            for (index = 0; index != this.AllTabs.Count; index++)
            {
                bool isThisSubGroup = UiItemDetailsPage.FromTabPage(AllTabs[index]).SubGroupId == thisPage.SubGroupId;
                // Stays true once any tab of this sub-group has been passed.
                finishedThisSubGroup |= isThisSubGroup;

                if (!isThisSubGroup)
                    if (finishedThisSubGroup)
                    {
                        // The loop stops on the first foreign tab after the group.
                        break;
                    }
            }
            return index;
        }
        #endregion
        #region 窗口关闭时操作
        private void ToolsFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close keeps the form object alive, so FloatOrDockWindow can show it
            // again; the page is only marked invisible and its form hidden.
            UiItemDetailsPage uiItemDetailsPage = UiItemDetailsPage.FromForm(sender as Form);
            e.Cancel = true;
            uiItemDetailsPage.Visible = false;
            uiItemDetailsPage.Form.Hide();

            this.UpdateCheckForEventId(uiItemDetailsPage.EventId);
        }
        /// <summary>
        /// 更新可见窗口
        /// </summary>
        private void UpdateChecksForAllEventIds()
        {
            // Walks AllTabs in order and refreshes the check for each page's event id.
            for (int i = 0; i != this.AllTabs.Count; i++)
            {
                UpdateCheckForEventId(UiItemDetailsPage.FromTabPage(this.AllTabs[i]).EventId);
            }
        }
        private void UpdateCheckForEventId(uint eventId)
        {
            if (!UiItemDetails.IsSettingsPage(UiItemDetails.FromEventId(eventId)))
            {
                UiItemDetailsButton button = UiItemDetailsButton.FromEventId(eventId);
                UiItemDetailsPage page = UiItemDetailsPage.FromEventId(eventId);
            }
        }
        #endregion
        #endregion
        #region Event Handlers

        #region On UiItem Event For Tabs
        private uint OnUiItemEventTabs(uint dwEventType, uint dwUserData, uint dwId, ref simUiItemData inData, uint sizeInData, ref uint pOutData, uint sizeOutData)
        {
            // Only event type 0 from the UI item group is handled; every other event returns 0
            // with no change.
            if (dwEventType != 0 || dwId != (uint)GROUP_ID.CLSID_UiItemGroupId)
            {
                return 0;
            }

            // If this is a new item, add it
            //增加新的事件
            if (UiItemDetailsPage.FromEventId(inData.eventId)== null && (inData.state & (uint)UiItemState.BITMASK_ADDEDITEM) != 0)
            {
                // Reached only for an event id with no page yet and the added bit set; groups
                // other than debugging and settings create nothing here.
                UiItemDetailsPage item = null;
                switch (inData.groupId)
                {
       
                    case (uint)GROUP_ID.CLSID_DebuggingGroup:
                    case (uint)GROUP_ID.CLSID_SettingsGroupId:
                        TabPage page = null;
                        // Settings items get a fresh tab inside settingsTabControl; debugging
                        // items are given a null page here.
                        if (inData.groupId == (uint)GROUP_ID.CLSID_SettingsGroupId)
                        {
                            page = new TabPage();
                            this.settingsTabControl.TabPages.Add(page);
                        }
                        item = new UiItemDetailsPage(inData, page, _simCoreHandleEventDelegate);
                        // Closing the item's floating form only hides it.
                        item.Form.Closing +=new System.ComponentModel.CancelEventHandler(ToolsFormClosing);
                        // AddToAllTabs places the page by sub-group, while _allPages simply
                        // appends it.
                        AddToAllTabs(item.Page);
                        this._allPages.Add(item.Page);
                        break;

    
                }
            }

            // Do any generic event processing that needs to be done for this event
            if (UiItemDetailsPage.FromEventId(inData.eventId) != null)  
            {
                UiItemDetailsPage item = UiItemDetailsPage.FromEventId(inData.eventId);
                // The latest state is stored for every known item, whether it was just created or
                // already existed.
                item.State = inData.state;
                // If this is removed, this should be last event received for this item
                if ((inData.state & (uint)UiItemState.BITMASK_REMOVEDITEM) != 0)
                {
                   // Debugging and settings pages are taken out of the inner settings strip
                   // (settings pages only), AllTabs and AllPages before the item is removed.
                   if (item.GroupId == (uint)GROUP_ID.CLSID_DebuggingGroup || item.GroupId == (uint)GROUP_ID.CLSID_SettingsGroupId)
                    {
                       if (item.IsSettings)
                       {
                           this.settingsTabControl.TabPages.Remove(item.Page);
                       }
                       AllTabs.Remove(item.Page) ;
                       AllPages.Remove(item.Page);
                        // Close runs ToolsFormClosing, which sets Visible to false; the saved
                        // value is put back afterwards, so the close leaves the item's visibility
                        // unchanged.
                        bool tmpVisible = item.Visible;
                        item.Active = false;
                        item.Form.Close();
                        item.Visible = tmpVisible;
                    }
                    // Runs for removed items of every group, after any page clean-up.
                    item.Remove();
                }
                else
                {
                    // Set the tooltip text
                    item.Page.ToolTipText = inData.prompt;
                }
            }

            return 0;
        }
        #endregion

        #region On UiItem Event
        private uint OnUiItemEvent(uint dwEventType, uint dwUserData, uint dwId, ref simUiItemDataTemp inDataTemp, uint sizeInData, ref uint pOutData, uint sizeOutData)
        {
            // The marshalled record is copied into simUiItemData once and shared by both handlers;
            // buttons are updated before tabs, and the result is always 0.
            simUiItemData inData = new simUiItemData(inDataTemp);
            OnUiItemEventButtons(dwEventType, dwUserData, dwId, ref inData, sizeInData, ref pOutData, sizeOutData);
            OnUiItemEventTabs(dwEventType, dwUserData, dwId, ref inData, sizeInData, ref pOutData, sizeOutData);
            return 0;
        }
        #endregion

        #region On UiItem Event For Buttons
        private uint OnUiItemEventButtons(uint dwEventType, uint dwUserData, uint dwId, ref simUiItemData inData, uint sizeInData, ref uint pOutData, uint sizeOutData)
        {
            if (dwEventType != 0 || dwId != (uint)GROUP_ID.CLSID_UiItemGroupId)
            {
                return 0;
            }

            //If this is a new button, add it
            if (UiItemDetailsButton.FromEventId(inData.eventId) == null)
            {
                // Any event for an unknown id creates a button, even one carrying the removed bit;
                // such a button is then removed again in the same call.
                UiItemDetailsButton buttonAdded = new UiItemDetailsButton(inData);
                _uiButtons.Add(buttonAdded);
            }

            // Do any generic event processing that needs to be done for this event
            if (UiItemDetailsButton.FromEventId(inData.eventId) != null)
            {
                UiItemDetailsButton button = UiItemDetailsButton.FromEventId(inData.eventId);

                // If this is removed, this should be last event received for this button
                if ((inData.state & (uint)UiItemState.BITMASK_REMOVEDITEM) != 0)
                {
                    button.Remove();
                    _uiButtons.Remove(button);
                }
            }

            return 0;
        }
        #endregion
        #region On Final App End Event

        /// <summary>
        /// On Final Application End event
        /// </summary>
        private uint OnFinalAppEndEvent(uint dwEventType, uint dwUserData, uint dwId, uint[] pInData, uint sizeInData, ref uint pOutData, uint sizeOutData)
        {
            // Only reports success to the core.
            return (uint)SimCoreResultType.SIMCORE_SUCCESS;
        }
        #endregion

        #region On Simulator Processing And Idle Events
        /// <summary>
        /// 改变鼠标指针形状
        /// </summary>
        private uint OnSimulatorProcessingEvent(uint dwEventType, uint dwUserData, uint dwId, uint[] pInData, uint sizeInData, ref uint pOutData, uint sizeOutData)
        {
            // Any other id leaves the cursor unchanged but still refreshes the form.
            switch ((EventId)dwId)
            {
                case EventId.SIMCORE_EVT_SIM_PROCESSING:
                    this.Cursor = Cursors.WaitCursor;
                    break;

                case EventId.SIMCORE_EVT_SIM_IDLE:
                    this.Cursor = Cursors.Default;
                    break;
            }

            // Refresh the form
            this.Refresh();
            return (uint)SimCoreResultType.SIMCORE_SUCCESS;
        }
        #endregion
        #endregion
        #region 初始化窗口句柄
        private uint InitWindowHandle(IntPtr hWndSkinParent, IntPtr hWndPropsParent, IntPtr hWndOutputParent)
        {
            // Packs the three parent handles and the process command line into one array of event
            // records, so the core receives all of them in a single ALL_CMDS call.
            SimEvtDataHelper skinSimEvent = new SimEvtDataHelper((uint)SimEvtData_ClsId.CLSID_SimEvtData_proddev, (uint)(int)hWndSkinParent);
            SimEvtDataHelper propSimEvent = new SimEvtDataHelper((uint)SimEvtData_ClsId.CLSID_SimEvtData_InfoPanelHwnd, (uint)(int)hWndPropsParent);
            SimEvtDataHelper outputSimEvent = new SimEvtDataHelper((uint)SimEvtData_ClsId.CLSID_SimEvtData_DebugTabHwnd, (uint)(int)hWndOutputParent);
            SimEvtDataHelper cmdLineSimEvent = new SimEvtDataHelper((uint)SimEvtData_ClsId.CLSID_SimEvtData_CmdLine, Environment.CommandLine);
            SimEvtData[] cmds = new SimEvtData[] { skinSimEvent.SimEvtData, propSimEvent.SimEvtData, outputSimEvent.SimEvtData, cmdLineSimEvent.SimEvtData };

            // Input size is the record count times the size of the first record, so four records
            // of size s give 4 * s bytes; the output size is that of one uint.
            uint sizeIData = (uint)(cmds.Length * Marshal.SizeOf(cmds[0]));
            uint sizeOData = 0;

            return _simCoreHandleSimEventDelegate(0,
                (uint)EventId.SIMCORE_EVT_SIM_ALL_CMDS,
                0,
                cmds,
                sizeIData,
                ref sizeOData,
                (uint)Marshal.SizeOf(sizeOData));
        }
        #endregion

        #region Specific To The Tabs and Stuff

        /// <summary>
        /// Leaving the settings tab needs the current settings page to close; a refusal cancels the
        /// switch and keeps the settings tab selected.
        /// </summary>
        private void MainTabControl_Deselecting(object sender, TabControlCancelEventArgs e)
        {
            //if the settings tab page will become hidden, check it past it can be closed right now, if not cancel deselection
            if (e.TabPage == this.settingsTabPage)
                e.Cancel = !CloseCurrentSettingsConfirmingIfNecessary();
        }

        private void MainTabControl_Selected(object sender, TabControlEventArgs e)
        {
            // Tabs without a detail page are ignored.
            UiItemDetailsPage uiItemDetailsPage = UiItemDetailsPage.FromTabPage(e.TabPage);
            if (uiItemDetailsPage != null)
            {
                if (e.TabPage == this.settingsTabPage)
                {
                    // Reselecting the inner tab brings back the shared settings page for the
                    // settings item that was showing.
                    SelectSettingsTab(this.settingsTabControl.SelectedTab);
                }

                uiItemDetailsPage.Activate();
            }
        }

        private void MainTabControl_ControlRemoved(object sender, ControlEventArgs e)
        {
        }
        #endregion

        #region setting tabs events

        private bool SelectSettingsTab(TabPage page)
        {
            // Reselecting the tab that is already current only reshows and reactivates it; no
            // deactivation is requested.
            if (this.settingsTabControl.SelectedTab == page)
            {
                _uiItemDetailsPageSettings.Visible = true;
                UiItemDetailsPage.FromTabPage(page).Activate();
                FloatOrDockWindow(_uiItemDetailsPageSettings);
                return true;
            }
            else if (CloseCurrentSettingsConfirmingIfNecessary())
            {
                // The current settings page agreed to close, so the shared settings page takes
                // over this page's event id before the new tab is shown and activated.
                _uiItemDetailsPageSettings.EventId = UiItemDetailsPage.FromTabPage(page).EventId;
                UiItemDetailsPage.FromTabPage(page).Visible = true;
                _uiItemDetailsPageSettings.Visible = true;
                UiItemDetailsPage.FromTabPage(page).Activate();
                this.settingsTabControl.SelectTab(this.settingsTabControl.TabPages.IndexOf(page));
                FloatOrDockWindow(_uiItemDetailsPageSettings);
                return true;
            }
            // False means the current settings page refused to close, and the selection stays as
            // it was.
            return false;
        }

        private void SettingsTabControl_Deselecting(object sender, TabControlCancelEventArgs e)
        {
            // A refusal to close the current settings page cancels the change of inner tab.
            if (e.TabPage != null)
                e.Cancel = !CloseCurrentSettingsConfirmingIfNecessary();
        }

        private void SettingsTabControl_Selected(object sender, TabControlEventArgs e)
        {
            try
            {
                UiItemDetailsPage lastPage;

                // Close the last selected tab (only close settings tabs that are docked)
                if (e.TabPage != null &&
                    (lastPage = UiItemDetailsPage.FromTabPage(this.settingsTabControl.SelectedTab)) != null)
                {
                    // If the previous settings page refuses to close, the old tab is selected
                    // again and the new page is not shown.
                    if (UiItemDetailsPage.LastSettingsPage != e.TabPage)  
                    {
                        UiItemDetailsPage last = UiItemDetailsPage.FromTabPage(UiItemDetailsPage.LastSettingsPage);
                        if (last != null && CloseSettingsConfirmingIfNecessary(last.EventId, last.Page.Text) == false)
                        {
                            settingsTabControl.SelectTab(UiItemDetailsPage.LastSettingsPage);
                            return;
                        }
                    }
                }
                

                // Make the current page visible
                if (e.TabPage != null &&
                    (lastPage = UiItemDetailsPage.FromTabPage(e.TabPage)) != null)
                {
                    lastPage.Visible = true;
                    lastPage.Activate();


                    // The first control on a settings page is stretched to fill the page.
                    if (lastPage.IsSettings && lastPage.Page.Controls.Count > 0)
                    {
                        lastPage.Page.Controls[0].Height = lastPage.Page.Height;
                        lastPage.Page.Controls[0].Width = lastPage.Page.Width;

                      
                    }

                    // Selecting the outer settings tab also activates the page behind the selected
                    // inner tab.
                    if (lastPage.Page == this.settingsTabPage)
                    {
                        lastPage = UiItemDetailsPage.FromTabPage(this.settingsTabControl.SelectedTab);
                        if (lastPage != null)
                        {
                            lastPage.Activate();
                        }
                    }
                }

            }
            catch (Exception) { }
        }

        private void SettingsApplyButton_Click(object sender, System.EventArgs e)
        {
            // Apply deactivates the selected page with a reset, and a nonzero result shows the
            // error code and stops. On success, the page is looked up again by event id and
            // reselected under a wait cursor.
            UiItemDetailsPage page = UiItemDetailsPage.FromTabPage(this.settingsTabControl.SelectedTab);

            // Notify that a new settings is being applied
            uint ret;
            if ((ret = page.Deactivate((uint)ResetType.BREW_RESET)) != 0)
            {
                MessageBox.Show(string.Format("“重新设置 BREW 时出现错误 {0}”" + Environment.NewLine, ret), Application.ProductName);
                return;
            }
            this.Cursor = Cursors.WaitCursor;

            page = UiItemDetailsPage.FromEventId(page.EventId);
            this.SelectSettingsTab(page.Page);

            // Refresh the form
            this.Refresh();
            this.Cursor = Cursors.Default;
        }
        #endregion
        #region Close Monitor/Setting Tabs

        public static bool CloseCurrentSettingsConfirmingIfNecessary()
        {
            try
            {
                // Being static, this reaches the form through InProcGateWay._form; any exception,
                // a missing page or a non-settings page counts as agreeing to close.
                UiItemDetailsPage page = UiItemDetailsPage.FromTabPage(InProcGateWay._form.settingsTabControl.SelectedTab);
                if ((page != null) && (page.IsSettings))
                    return CloseSettingsConfirmingIfNecessary(page.EventId, page.Page.Text);
            }
            catch (Exception) { }
            return true;
        }

        /// <summary>
        /// Convert the page and event id to Settings Page
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public static bool CloseSettingsConfirmingIfNecessary(uint eventId, string title)
        {
            bool ret = true;
            // Assignment, not comparison: ret takes the answer, and only a page that agreed is
            // marked inactive.
            if (ret = CloseConfirmingIfNecessary(eventId, title))
            {
                UiItemDetailsPage.FromEventId(eventId).Active = false;
            }
            return ret;
        }

        public static bool CloseConfirmingIfNecessary(uint eventId, string title)
        {
            // Uses a normal deactivation.
            return CloseConfirmingIfNecessary(eventId, title, (uint)DeactivateType.NORMAL_DEACTIVATE);
        }

        /// <summary>
        /// Returns false when the core does not answer an active page's deactivation with OK; an
        /// inactive page needs no deactivation, and an OK deactivation is followed by a
        /// simulator-stop deactivation.
        /// </summary>
        public static bool CloseConfirmingIfNecessary(uint eventId, string title, uint closeType)
        {
           UiItemDetailsPage page = UiItemDetailsPage.FromEventId(eventId);
            bool ret = !page.Active;
            if (!ret)
            {
                // Any answer other than deactivate-OK keeps the page active and returns false.
                if ((uint)SimCoreResultType.SIMCORE_DEACTIVATE_OK == page.Deactivate(closeType))  
                {
                    try
                    {
                        ret = true;
                        // An exception from the stop deactivation is swallowed, and the close
                        // still counts as done.
                        page.Deactivate((uint)DeactivateType.SIMULATOR_STOP);
                    }
                    catch (Exception) { }
                    return ret;
                }
                return false;
            }
            return true;
        }
        # endregion
        public void FloatWindow(string name)
        {
            // Any name containing "Settings" selects the settings tab. Example: "Audio Settings"
            // gives windowName "Settings", which matches settingsTabPage. Other names must equal a
            // tab's text exactly.
            string windowName = name;
            if (name.Contains("Settings"))
            {
                windowName = "Settings";
              
                if (name != "USB MS Settings")
                {
                    int index = name.IndexOf("Settings");
                    if (index > -1)
                        name.Substring(0, index).TrimEnd(new char[] { });
                }
            }
            // Every matching tab is forced to float, not only the first; the settings case also
            // selects the first inner settings tab.
            for (int i = 0; i != AllTabs.Count;i++ )
            {
                if (AllTabs[i].Text == windowName || (windowName == "Settings" && AllTabs[i] == this.settingsTabPage))
                {
                    UiItemDetailsPage.FromTabPage(AllTabs[i]).Activate();
                    FloatOrDockWindow(UiItemDetailsPage.FromTabPage(AllTabs[i]),true);
                    if (windowName == "Settings" && settingsTabControl.TabCount > 0)
                    {
                        SelectSettingsTab(this.settingsTabControl.TabPages[0]);
                    }
                }
            }

            // Each button with the same name sends its event id to the core with no input or
            // output data.
            foreach (UiItemDetailsButton button in _uiButtons)
            {
                if (button.Name == windowName)
                {
                    uint sizeIData = 0;
                    uint sizeOData = 0;
                    _simCoreHandleEventDelegate(0,
                        button.EventId,
                        0,
                        null,
                        sizeIData,
                        null,
                        sizeOData);
                }
            }
         }
        /// <summary>
        /// Applies the page's current Floating choice.
        /// </summary>
        private void FloatOrDockWindow(UiItemDetailsPage page)
        {
            FloatOrDockWindow(page, page.Floating);       

        }
        private void FloatOrDockWindow(UiItemDetailsPage page, bool floatWindow)
        {
            // A null page is ignored.
            if (page != null)
            {
                // The page is marked visible and given this form's icon before it is floated or
                // docked.
                page.Visible = true;
                page.Form.Icon = this.Icon;
                page.Floating = floatWindow;
                page.FloatOrDockWindow();

                // Set the window to floating or docked
                if (page.Floating)
                {
                    // The handler is taken off first, so a form floated again keeps only one.
                    page.Form.Closing -= new System.ComponentModel.CancelEventHandler(ToolsFormClosing);
                    page.Form.Closing +=new System.ComponentModel.CancelEventHandler(ToolsFormClosing);
                    // A floating page is left unselected when the strip is rebuilt, and its form
                    // is shown owned by this window.
                    ShowDisplayedTabs(null);
                    if (!page.Form.Visible)
                    {
                        page.Form.Show(this);
                    }
                    page.Form.Refresh();
                }
                else
                {
                    // Docking hides the floating form and rebuilds the strip with the page
                    // selected.
                    if (page.Form.Visible)
                    {
                        page.Form.Hide();
                    }
                    ShowDisplayedTabs(page.Page);
                    page.Page.Refresh();
                }

                // Update the check for the form
                this.UpdateCheckForEventId(page.EventId);
            }
        }
        /// <summary>
        /// Override the dispose function to properly clean up the resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainTabControl = new System.Windows.Forms.TabControl();
            this.propertiesTabPage = new System.Windows.Forms.TabPage();
            this.settingsTabPage = new System.Windows.Forms.TabPage();
            this.settingsButtonsPanel = new System.Windows.Forms.Panel();
            this.applyButton = new System.Windows.Forms.Button();
            this.settingsTabControl = new SimTargetExecutor.SettingsTabControl();
            this.mainTabControl.SuspendLayout();
            this.settingsTabPage.SuspendLayout();
            this.settingsButtonsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainTabControl
            // 
            this.mainTabControl.Controls.Add(this.propertiesTabPage);
            this.mainTabControl.Controls.Add(this.settingsTabPage);
            this.mainTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainTabControl.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this.mainTabControl.HotTrack = true;
            this.mainTabControl.Location = new System.Drawing.Point(0, 0);
            this.mainTabControl.Margin = new System.Windows.Forms.Padding(0);
            this.mainTabControl.Name = "mainTabControl";
            this.mainTabControl.Padding = new System.Drawing.Point(18, 3);
            this.mainTabControl.SelectedIndex = 0;
            this.mainTabControl.Size = new System.Drawing.Size(632, 606);
            this.mainTabControl.TabIndex = 0;
            this.mainTabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.MainTabControl_Selected);
            this.mainTabControl.Deselecting += new System.Windows.Forms.TabControlCancelEventHandler(this.MainTabControl_Deselecting);
            // 			
            // propertiesTabPage
            // 
            this.propertiesTabPage.Location = new System.Drawing.Point(4, 22);
            this.propertiesTabPage.Name = "propertiesTabPage";
            this.propertiesTabPage.Size = new System.Drawing.Size(605, 566);
            this.propertiesTabPage.TabIndex = 1;
            this.propertiesTabPage.Text = "属性    ";
            this.propertiesTabPage.UseVisualStyleBackColor = true;
            // 
            // settingsTabPage
            // 
            this.settingsTabPage.AutoScroll = true;
            this.settingsTabPage.Controls.Add(this.settingsButtonsPanel);
            this.settingsTabPage.Controls.Add(this.settingsTabControl);
            this.settingsTabPage.Location = new System.Drawing.Point(4, 22);
            this.settingsTabPage.Name = "settingsTabPage";
            this.settingsTabPage.Size = new System.Drawing.Size(624, 580);
            this.settingsTabPage.TabIndex = 0;
            this.settingsTabPage.Text = "设置     ";
            this.settingsTabPage.UseVisualStyleBackColor = true;
            // 
            // settingsButtonsPanel
            // 
            this.settingsButtonsPanel.Controls.Add(this.applyButton);
            this.settingsButtonsPanel.Location = new System.Drawing.Point(0, 531);
            this.settingsButtonsPanel.Name = "settingsButtonsPanel";
            this.settingsButtonsPanel.Size = new System.Drawing.Size(621, 46);
            this.settingsButtonsPanel.TabIndex = 1;
            // 
            // applyButton
            // 
            this.applyButton.Location = new System.Drawing.Point(518, 12);
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = new System.Drawing.Size(75, 23);
            this.applyButton.TabIndex = 0;
            this.applyButton.Text = "应用";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new System.EventHandler(this.SettingsApplyButton_Click);
            // 
            // settingsTabControl
            // 
            this.settingsTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.settingsTabControl.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this.settingsTabControl.HotTrack = true;
            this.settingsTabControl.ItemSize = new System.Drawing.Size(58, 50);
            this.settingsTabControl.Location = new System.Drawing.Point(0, 0);
            this.settingsTabControl.Name = "settingsTabControl";
            this.settingsTabControl.SelectedIndex = 0;
            this.settingsTabControl.Size = new System.Drawing.Size(621, 533);
            this.settingsTabControl.TabIndex = 0;
            this.settingsTabControl.Deselecting += new System.Windows.Forms.TabControlCancelEventHandler(this.SettingsTabControl_Deselecting);
            this.settingsTabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.SettingsTabControl_Selected);
            // 
            // PluginForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(632, 606);
            this.Controls.Add(this.mainTabControl);
            this.Name = "PluginForm";
            this.Text = "PluginForm";
            this.mainTabControl.ResumeLayout(false);
            this.settingsTabPage.ResumeLayout(false);
            this.settingsButtonsPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }

}
