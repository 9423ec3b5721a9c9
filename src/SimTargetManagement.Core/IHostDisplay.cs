namespace SimTargetManagement.Core
{
    /// <summary>
    /// The screens a frame can be sent to.
    /// </summary>
    public enum ScreenClsid
    {
        CLSID_DefaultScreen,
        CLSID_AlternateScreen,
        CLSID_SideScreen,
        CLSID_CustomScreen
    }

    public delegate void SendScreenUpdate(byte[] bitMap, int width, int height, int format, int pitch, int rotation, ScreenClsid screen);

    /// <summary>
    /// Display interface that the core's remote calls reach through HostDisplaySkel.
    /// </summary>
    public interface IHostDisplay
    {
        int Update(byte[] buf, int width, int height, int format, int pitch, int rotation, int screen);

        int GetDisplayParameters(ref int width, ref int height, ref int[] orientations, int orientationsLen);
    }
}
