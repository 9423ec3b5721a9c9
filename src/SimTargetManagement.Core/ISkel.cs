namespace SimTargetManagement.Core
{
    /// <summary>
    /// Server side of a remote interface: unpacks a call and dispatches it to the implementation.
    /// </summary>
    public interface ISkel
    {
        int ISkel_Invoke(RemoteCall remoteCall);
    }
}
