namespace SimTargetExecutor
{
    /// <summary>
    /// The class that the simulation core calls in its own process: it creates the one panel from
    /// the core's three functions and keeps it.
    /// </summary>
    public static class InProcGateWay
    {
        internal static PluginForm _form;

        public static PluginForm CreatePluginForm(CSimCoreRegister simcoreRegisterDelegate, CSimCoreHandleEvent simcoreHandleEventDelegate, CSimCoreHandleSimEvent simcoreHandleSimEventDelegate)
        {
            _form = new PluginForm(simcoreRegisterDelegate, simcoreHandleEventDelegate, simcoreHandleSimEventDelegate);
            return _form;
        }
    }
}
