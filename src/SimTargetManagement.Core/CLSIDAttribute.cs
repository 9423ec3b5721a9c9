using System;

namespace SimTargetManagement.Core
{
    /// <summary>
    /// Class id under which a remote-call interface implementation is known to the core.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CLSIDAttribute : Attribute
    {
        private readonly uint _clsid;

        public CLSIDAttribute(uint clsid)
        {
            _clsid = clsid;
        }

        public uint Clsid
        {
            get
            {
                return _clsid;
            }
        }
    }
}
