/*
 * Starts the panel through the SimCore stub with item lines, then drives its controls or sends
 * commands to the core and checks both the form and the lines the core logged. Open must run in
 * every test before Dispose, which disposes _form. Tests run one at a time, and each uses its own
 * event ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SimCoreStub;
using SimTargetExecutor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SimTargetExecutor.Tests
{
    /// <summary>
    /// Drives the panel through InProcGateWay with the stand-in core; items are kept by event id for
    /// the whole process, so each test announces ids of its own.
    /// </summary>
    public class PluginFormTests : IDisposable
    {
        /// <summary>
        /// Collects everything the stub core writes; Log splits it into non-empty lines so tests
        /// can check by position or look at the tail.
        /// </summary>
        private readonly StringWriter _log = new StringWriter();
        private SimCore _core;
        private PluginForm _form;

        /// <summary>
        /// DoEvents lets pending window messages run after Show, so the form's controls and the
        /// core's log are in place before any assertion.
        /// </summary>
        private PluginForm Open(params string[] itemLines)
        {
            _core = new SimCore(_log, itemLines);
            _form = _core.Start();
            _form.Show();
            Application.DoEvents();
            return _form;
        }

        private string[] Log()
        {
            return _log.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Searches all nested controls and takes the first match; a missing name throws instead of
        /// returning null.
        /// </summary>
        private T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        public void Dispose()
        {
            _form.Dispose();
        }

        [Fact]
        public void PanelOpensAndActivatesTheFirstSettingsItem()
        {
            Open("add settings 110 0 Display|Screen", "add settings 111 0 Network|Net");

            string[] log = Log();
            Assert.Equal("HandleSimEvent 0 SIMCORE_EVT_SIM_ALL_CMDS", log[0]);
            Assert.Matches("^  CLSID_SimEvtData_InfoPanelHwnd [1-9]", log[2]);
            Assert.Equal("  CLSID_SimEvtData_CmdLine " + Environment.CommandLine, log[4]);
            Assert.Equal(new[] { "Register CLSID_UiItemGroupId", "Register SIMCORE_EVT_SIM_FINALEND", "Register SIMCORE_EVT_SIM_PROCESSING", "Register SIMCORE_EVT_SIM_IDLE" }, log.Skip(5).Take(4));
            // Only the settings page sits in the main tab control, and its text keeps its trailing
            // spaces.
            Assert.Equal(new[] { "设置     " }, Find<TabControl>(_form, "mainTabControl").TabPages.Cast<TabPage>().Select(p => p.Text));
            Assert.Equal("Display", Find<TabControl>(_form, "settingsTabControl").SelectedTab.Text);
            // The first settings item, 110, ends up active; the text after its id is not checked.
            Assert.StartsWith("HandleEvent SIMCORE_EVT_UIITEM_ACTIVE 110 ", log.Last());
        }

        [Fact]
        public void SettingsItemsAreTabsThatSwitchAndLeave()
        {
            Open("add settings 120 0 Display|Screen size", "add settings 121 0 Network|Connection");
            TabControl settings = Find<TabControl>(_form, "settingsTabControl");
            Assert.Equal(new[] { "Display", "Network" }, settings.TabPages.Cast<TabPage>().Select(p => p.Text));
            Assert.Equal("Connection", settings.TabPages[1].ToolTipText);

            int before = Log().Length;
            settings.SelectedIndex = 1;
            // Leaving item 120 logs two inactive events, with 0 and then 1, before 121 becomes
            // active.
            Assert.Equal(new[] { "HandleEvent SIMCORE_EVT_UIITEM_INACTIVE 120 0", "HandleEvent SIMCORE_EVT_UIITEM_INACTIVE 120 1" }, Log().Skip(before).Take(2));
            Assert.StartsWith("HandleEvent SIMCORE_EVT_UIITEM_ACTIVE 121 ", Log().Last());

            // A page that the core does not let go keeps the selection.
            _core.Execute("answer 5");
            settings.SelectedIndex = 0;
            Assert.Equal(1, settings.SelectedIndex);
            // Only the first inactive event is sent when the switch is refused.
            Assert.Equal("HandleEvent SIMCORE_EVT_UIITEM_INACTIVE 121 0", Log().Last());

            _core.Execute("remove 121");
            Assert.Equal(new[] { "Display" }, settings.TabPages.Cast<TabPage>().Select(p => p.Text));
        }

        [Fact]
        public void DebuggingItemsGroupFloatHideAndClose()
        {
            Open("add debugging 130 1 Output|Log", "add debugging 131 2 Memory|Mem", "add debugging 132 1 Trace|Calls");
            // AllTabs is non-public, so it is read by reflection. Trace and Output share group 1
            // and may come in either order, but both come before Memory in group 2.
            var allTabs = (List<TabPage>)typeof(PluginForm).GetProperty("AllTabs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);
            string order = string.Join(",", allTabs.Select(p => p.Text));
            Assert.Contains(order, new[] { "设置     ,Trace,Output,Memory", "设置     ,Output,Trace,Memory" });

            _core.Execute("float Output");
            Form window = _form.OwnedForms.Single(f => f.Text == "Output");
            Assert.True(window.Visible);
            // The second-to-last log line, not the last, is the activation of item 130.
            Assert.StartsWith("HandleEvent SIMCORE_EVT_UIITEM_ACTIVE 130 ", Log().Reverse().Skip(1).First());

            int closing = 0;
            window.FormClosing += delegate { closing++; };
            // Closing hides the floating window instead of disposing it, and the page stays in
            // AllPages.
            window.Close();
            Application.DoEvents();
            Assert.Equal(1, closing);
            Assert.False(window.Visible);
            Assert.False(window.IsDisposed);
            Assert.Contains("Output", _form.AllPages.Select(p => p.Text));

            _core.Execute("float Output");
            // Removing an item while it floats hides its window and drops its page.
            _core.Execute("remove 130");
            Assert.False(window.Visible);
            Assert.DoesNotContain("Output", _form.AllPages.Select(p => p.Text));
        }

        [Fact]
        public void EveryItemGetsAButtonThatFiresItsEvent()
        {
            // An item of kind 7, which is neither settings nor debugging, still gets a button.
            Open("add settings 140 0 Sound|Audio", "add 7 141 0 Reset Device|Reset");
            Assert.Equal(new[] { "Sound", "Reset Device" }, _form.ButtonNames);

            _core.Execute("float Reset Device");
            // Floating this item only fires its event with id 0 for item 141.
            Assert.Equal("HandleEvent 0 141 ", Log().Last());

            _core.Execute("remove 141");
            Assert.Equal(new[] { "Sound" }, _form.ButtonNames);
        }

        [Fact]
        public void ApplyResetsTheSelectedSettingsItemAndSelectsItAgain()
        {
            Open("add settings 150 0 Display|Screen");
            int before = Log().Length;

            // Apply sends an inactive event with 2 for the selected item, then activates it again.
            Find<Button>(_form, "applyButton").PerformClick();

            string[] log = Log().Skip(before).ToArray();
            Assert.Equal("HandleEvent SIMCORE_EVT_UIITEM_INACTIVE 150 2", log[0]);
            Assert.StartsWith("HandleEvent SIMCORE_EVT_UIITEM_ACTIVE 150 ", log.Last());
        }

        [Fact]
        public void FloatingTheSettingsFloatsTheWholeSettingsPanel()
        {
            Open("add settings 160 0 Display Settings|Screen", "add settings 161 0 Network|Net");
            Find<TabControl>(_form, "settingsTabControl").SelectedIndex = 1;

            // The window is titled after the settings page, its selection returns to the first
            // tab, and it carries the apply button while the main tab control is left empty.
            _core.Execute("float Display Settings");

            Form window = _form.OwnedForms.Single(f => f.Text == "设置");
            Assert.True(window.Visible);
            Assert.Equal(0, Find<TabControl>(window, "settingsTabControl").SelectedIndex);
            Assert.NotNull(Find<Button>(window, "applyButton"));
            Assert.Empty(Find<TabControl>(_form, "mainTabControl").TabPages);
        }

        [Fact]
        public void ProcessingAndIdleSetTheCursorAndFinalEndSucceeds()
        {
            // No items are needed to test the cursor and the final-end reply.
            Open();
            _core.Raise(EventId.SIMCORE_EVT_SIM_PROCESSING);
            Assert.Equal(Cursors.WaitCursor, _form.Cursor);
            _core.Raise(EventId.SIMCORE_EVT_SIM_IDLE);
            Assert.Equal(Cursors.Default, _form.Cursor);
            Assert.Equal((uint)SimCoreResultType.SIMCORE_SUCCESS, _core.Raise(EventId.SIMCORE_EVT_SIM_FINALEND));
        }
    }
}
