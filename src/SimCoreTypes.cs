using System;
using System.Runtime.InteropServices;

namespace SimTargetExecutor
{
    #region 回调与内核函数

    /// <summary>
    /// Handler registered for the UI item group; the core passes the item in its marshalled form.
    /// </summary>
    public delegate uint UiItemEventHandlerDelegate(uint dwEventType, uint dwUserData, uint dwId, ref simUiItemDataTemp inDataTemp, uint sizeInData, ref uint pOutData, uint sizeOutData);

    /// <summary>
    /// Handler registered for a simulator event; dwId is the event's id.
    /// </summary>
    public delegate uint UInt32EventHandlerDelegate(uint dwEventType, uint dwUserData, uint dwId, uint[] pInData, uint sizeInData, ref uint pOutData, uint sizeOutData);

    /// <summary>
    /// The core's function that registers (or unregisters) a handler function pointer for an id.
    /// </summary>
    public delegate uint CSimCoreRegister(uint dwUserData, uint dwId, IntPtr pfnHandler, bool register);

    /// <summary>
    /// The core's function that takes an event from the panel; dwId is the item's or event's id.
    /// </summary>
    public delegate uint CSimCoreHandleEvent(uint dwEventType, uint dwId, uint dwUserData, uint[] pInData, uint sizeInData, uint[] pOutData, uint sizeOutData);

    /// <summary>
    /// The core's function that takes a batch of simulator event data from the panel.
    /// </summary>
    public delegate uint CSimCoreHandleSimEvent(uint dwEventType, uint dwId, uint dwUserData, SimEvtData[] pInData, uint sizeInData, ref uint pOutData, uint sizeOutData);

    #endregion

    #region 枚举

    /// <summary>
    /// Group ids; they share the core's registration ids with EventId, so their values stay apart.
    /// </summary>
    public enum GROUP_ID : uint
    {
        CLSID_UiItemGroupId = 0x1000,
        CLSID_SettingsGroupId = 0x1001,
        CLSID_DebuggingGroup = 0x1002
    }

    public enum EventId : uint
    {
        SIMCORE_EVT_SIM_ALL_CMDS = 1,
        SIMCORE_EVT_SIM_PROCESSING = 2,
        SIMCORE_EVT_SIM_IDLE = 3,
        SIMCORE_EVT_SIM_FINALEND = 4,
        // Event types sent for a UI item, with the item's event id as the id.
        SIMCORE_EVT_UIITEM_ACTIVE = 5,
        SIMCORE_EVT_UIITEM_INACTIVE = 6
    }

    /// <summary>
    /// Bit masks of a UI item's state.
    /// </summary>
    [Flags]
    public enum UiItemState : uint
    {
        BITMASK_ADDEDITEM = 0x1,
        BITMASK_REMOVEDITEM = 0x2
    }

    public enum SimCoreResultType : uint
    {
        SIMCORE_SUCCESS = 0,
        SIMCORE_DEACTIVATE_OK = 1
    }

    /// <summary>
    /// Deactivation types; ResetType shares the same argument, so the values stay apart.
    /// </summary>
    public enum DeactivateType : uint
    {
        NORMAL_DEACTIVATE = 0,
        SIMULATOR_STOP = 1
    }

    public enum ResetType : uint
    {
        BREW_RESET = 2
    }

    public enum SimEvtData_ClsId : uint
    {
        CLSID_SimEvtData_proddev = 1,
        CLSID_SimEvtData_InfoPanelHwnd = 2,
        CLSID_SimEvtData_DebugTabHwnd = 3,
        CLSID_SimEvtData_CmdLine = 4
    }

    #endregion

    #region 数据结构

    /// <summary>
    /// A UI item as the core passes it through the function pointer: strings are pointers to
    /// wide-character text owned by the core.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct simUiItemDataTemp
    {
        public uint eventId;
        public uint groupId;
        public uint subGroupId;
        public uint state;
        public IntPtr name;
        public IntPtr prompt;
    }

    /// <summary>
    /// A UI item with its strings copied out of the core's memory.
    /// </summary>
    public struct simUiItemData
    {
        public uint eventId;
        public uint groupId;
        public uint subGroupId;
        public uint state;
        public string name;
        public string prompt;

        public simUiItemData(simUiItemDataTemp inDataTemp)
        {
            eventId = inDataTemp.eventId;
            groupId = inDataTemp.groupId;
            subGroupId = inDataTemp.subGroupId;
            state = inDataTemp.state;
            name = Marshal.PtrToStringUni(inDataTemp.name);
            prompt = Marshal.PtrToStringUni(inDataTemp.prompt);
        }
    }

    /// <summary>
    /// One entry of a simulator event batch: a clsid with either a value or a string.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct SimEvtData
    {
        public uint clsid;
        public uint dwValue;
        public string szValue;
    }

    public class SimEvtDataHelper
    {
        private SimEvtData _simEvtData;

        public SimEvtDataHelper(uint clsid, uint value)
        {
            _simEvtData.clsid = clsid;
            _simEvtData.dwValue = value;
        }

        public SimEvtDataHelper(uint clsid, string value)
        {
            _simEvtData.clsid = clsid;
            _simEvtData.szValue = value;
        }

        public SimEvtData SimEvtData
        {
            get
            {
                return _simEvtData;
            }
        }
    }

    #endregion
}
