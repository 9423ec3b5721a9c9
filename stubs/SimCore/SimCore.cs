// Stand-in for the device-simulation core, the host program that loads the panel into its own
// process. The real core is not to be had: this plain stand-in implements the core's three
// functions, announces the UI items of a file to the panel, starts the panel through InProcGateWay,
// hands the display server its remote calls and carries out commands read on stdin (README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using SimTargetExecutor;
using SimTargetManagement.Core;

namespace SimCoreStub
{
    public class SimCore
    {
        private const string Usage = "commands: add <settings|debugging|N> <eventId> <subGroupId> <name>|<prompt>, remove <eventId>, float <name>, list, processing, idle, finalend, answer <n>, size <w> <h>, frame <screen> <width> <height>, display <count>, quit";
        private const uint IHOSTDISPLAY_METHOD_UPDATE = 1;
        private const uint IHOSTDISPLAY_METHOD_GETDISPLAYPARAMETERS = 2;

        private readonly TextWriter _out;
        private readonly string[] _itemLines;
        private readonly Dictionary<uint, IntPtr> _handlers = new Dictionary<uint, IntPtr>();
        private readonly HostDisplay _hostDisplay = new HostDisplay();
        private readonly HostDisplaySkel _hostDisplaySkel;
        private uint? _nextAnswer;

        public PluginForm Form;

        public SimCore(TextWriter output, string[] itemLines)
        {
            _out = output;
            _itemLines = itemLines;
            _hostDisplaySkel = new HostDisplaySkel(_hostDisplay);
            _hostDisplay.SendScreenUpdateEvent += OnSendScreenUpdate;
        }

        [STAThread]
        static void Main(string[] args)
        {
            SimCore core = new SimCore(Console.Out, args.Length > 0 ? File.ReadAllLines(args[0]) : new string[0]);
            core.Start();
            // Commands are read once the panel has been shown and its message loop is idle.
            EventHandler startReading = null;
            startReading = delegate
            {
                Application.Idle -= startReading;
                new Thread(core.ReadCommands) { IsBackground = true }.Start();
            };
            Application.Idle += startReading;
            Application.Run(core.Form);
        }

        /// <summary>
        /// Creates the panel through the gateway, handing it the core's three functions.
        /// </summary>
        public PluginForm Start()
        {
            Form = InProcGateWay.CreatePluginForm(Register, HandleEvent, HandleSimEvent);
            return Form;
        }

        /// <summary>
        /// Reads commands from stdin and carries each out on the panel's thread.
        /// </summary>
        private void ReadCommands()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Form.Invoke(new Action<string>(Execute), line);
                if (line == "quit")
                    return;
            }
        }

        public void Execute(string line)
        {
            string[] words = line.Split(' ');
            try
            {
                switch (words[0])
                {
                    case "add": Add(words[1], uint.Parse(words[2]), uint.Parse(words[3]), string.Join(" ", words, 4, words.Length - 4)); break;
                    case "remove": Remove(uint.Parse(words[1])); break;
                    case "float": Form.FloatWindow(string.Join(" ", words, 1, words.Length - 1)); break;
                    case "list": List(); break;
                    case "processing": Raise(EventId.SIMCORE_EVT_SIM_PROCESSING); break;
                    case "idle": Raise(EventId.SIMCORE_EVT_SIM_IDLE); break;
                    case "finalend": Raise(EventId.SIMCORE_EVT_SIM_FINALEND); break;
                    case "answer": _nextAnswer = uint.Parse(words[1]); break;
                    case "size": _hostDisplay.SetScreenProperty(int.Parse(words[1]), int.Parse(words[2])); break;
                    case "frame": Frame(int.Parse(words[1]), int.Parse(words[2]), int.Parse(words[3])); break;
                    case "display": Display(int.Parse(words[1])); break;
                    case "quit": Form.Close(); break;
                    default: _out.WriteLine(Usage); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                _out.WriteLine(Usage);
            }
        }

        #region The core's three functions

        private uint Register(uint dwUserData, uint dwId, IntPtr pfnHandler, bool register)
        {
            _out.WriteLine("Register {0}", Enum.IsDefined(typeof(GROUP_ID), dwId) ? ((GROUP_ID)dwId).ToString() : ((EventId)dwId).ToString());
            _handlers[dwId] = pfnHandler;
            // A new subscriber to the UI item group gets the device's items at once.
            if (dwId == (uint)GROUP_ID.CLSID_UiItemGroupId)
            {
                foreach (string line in _itemLines)
                {
                    if (line.StartsWith("add "))
                        Execute(line);
                }
            }
            return (uint)SimCoreResultType.SIMCORE_SUCCESS;
        }

        /// <summary>
        /// A normal deactivation is answered SIMCORE_DEACTIVATE_OK, anything else SIMCORE_SUCCESS,
        /// unless the answer command set the next deactivation's answer.
        /// </summary>
        private uint HandleEvent(uint dwEventType, uint dwId, uint dwUserData, uint[] pInData, uint sizeInData, uint[] pOutData, uint sizeOutData)
        {
            _out.WriteLine("HandleEvent {0} {1} {2}", (EventId)dwEventType, dwId, pInData == null ? "" : string.Join(" ", pInData));
            if (dwEventType != (uint)EventId.SIMCORE_EVT_UIITEM_INACTIVE)
                return (uint)SimCoreResultType.SIMCORE_SUCCESS;
            if (_nextAnswer.HasValue)
            {
                uint answer = _nextAnswer.Value;
                _nextAnswer = null;
                return answer;
            }
            return (uint)(pInData[0] == (uint)DeactivateType.NORMAL_DEACTIVATE ? SimCoreResultType.SIMCORE_DEACTIVATE_OK : SimCoreResultType.SIMCORE_SUCCESS);
        }

        private uint HandleSimEvent(uint dwEventType, uint dwId, uint dwUserData, SimEvtData[] pInData, uint sizeInData, ref uint pOutData, uint sizeOutData)
        {
            _out.WriteLine("HandleSimEvent {0} {1}", dwEventType, (EventId)dwId);
            foreach (SimEvtData data in pInData)
            {
                _out.WriteLine("  {0} {1}", (SimEvtData_ClsId)data.clsid, data.szValue ?? data.dwValue.ToString());
            }
            return (uint)SimCoreResultType.SIMCORE_SUCCESS;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Announces an added item: group is settings, debugging or any other group id.
        /// </summary>
        public void Add(string group, uint eventId, uint subGroupId, string nameAndPrompt)
        {
            uint groupId = group == "settings" ? (uint)GROUP_ID.CLSID_SettingsGroupId
                : group == "debugging" ? (uint)GROUP_ID.CLSID_DebuggingGroup : uint.Parse(group);
            string[] parts = nameAndPrompt.Split('|');
            UiItemEvent(eventId, groupId, subGroupId, UiItemState.BITMASK_ADDEDITEM, parts[0], parts.Length > 1 ? parts[1] : null);
        }

        public void Remove(uint eventId)
        {
            UiItemEvent(eventId, 0, 0, UiItemState.BITMASK_REMOVEDITEM, null, null);
        }

        /// <summary>
        /// Calls the panel's UI item handler through the pointer it registered, with the item's
        /// strings in memory that the core owns for the call.
        /// </summary>
        private void UiItemEvent(uint eventId, uint groupId, uint subGroupId, UiItemState state, string name, string prompt)
        {
            simUiItemDataTemp data = new simUiItemDataTemp();
            data.eventId = eventId;
            data.groupId = groupId;
            data.subGroupId = subGroupId;
            data.state = (uint)state;
            data.name = Marshal.StringToHGlobalUni(name);
            data.prompt = Marshal.StringToHGlobalUni(prompt);
            try
            {
                uint outData = 0;
                Handler<UiItemEventHandlerDelegate>((uint)GROUP_ID.CLSID_UiItemGroupId)(0, 0, (uint)GROUP_ID.CLSID_UiItemGroupId, ref data, (uint)Marshal.SizeOf(data), ref outData, sizeof(uint));
            }
            finally
            {
                Marshal.FreeHGlobal(data.name);
                Marshal.FreeHGlobal(data.prompt);
            }
        }

        /// <summary>
        /// Calls the handler that the panel registered for a simulator event, and prints its answer.
        /// </summary>
        public uint Raise(EventId eventId)
        {
            uint outData = 0;
            uint ret = Handler<UInt32EventHandlerDelegate>((uint)eventId)(0, 0, (uint)eventId, null, 0, ref outData, sizeof(uint));
            _out.WriteLine("{0} answered {1}", eventId, ret);
            return ret;
        }

        private T Handler<T>(uint id)
        {
            return Marshal.GetDelegateForFunctionPointer<T>(_handlers[id]);
        }

        public void List()
        {
            _out.WriteLine("buttons: " + string.Join(", ", Form.ButtonNames));
            foreach (TabPage page in Form.AllPages)
            {
                _out.WriteLine("page: " + page.Text);
            }
        }

        /// <summary>
        /// Sends the display an update call: a width x height frame of 4-byte pixels and the
        /// parameter block width, height, format, pitch, rotation, screen.
        /// </summary>
        public void Frame(int screen, int width, int height)
        {
            int[] parameters = { width, height, 0, width * 4, 0, screen };
            byte[] parameterBuf = new byte[parameters.Length * 4];
            Buffer.BlockCopy(parameters, 0, parameterBuf, 0, parameterBuf.Length);
            RemoteCall call = new RemoteCall(IHOSTDISPLAY_METHOD_UPDATE, new byte[][] { new byte[width * height * 4], parameterBuf }, 0);
            _out.WriteLine("frame returned {0}", _hostDisplaySkel.ISkel_Invoke(call));
        }

        /// <summary>
        /// Asks the display for its parameters and prints the reply: width, height, count, orientations.
        /// </summary>
        public void Display(int count)
        {
            RemoteCall call = new RemoteCall(IHOSTDISPLAY_METHOD_GETDISPLAYPARAMETERS, new byte[][] { BitConverter.GetBytes(count) }, 1);
            int ret = _hostDisplaySkel.ISkel_Invoke(call);
            byte[] reply = call.GetOutBuf(0);
            int[] values = new int[reply.Length / 4];
            Buffer.BlockCopy(reply, 0, values, 0, values.Length * 4);
            _out.WriteLine("display returned {0}: {1}", ret, string.Join(" ", values));
        }

        private void OnSendScreenUpdate(byte[] bitMap, int width, int height, int format, int pitch, int rotation, ScreenClsid screen)
        {
            _out.WriteLine("screen {0} {1}x{2} format {3} pitch {4} rotation {5}: {6} bytes", screen, width, height, format, pitch, rotation, bitMap.Length);
        }

        #endregion
    }
}
