using System.Runtime.InteropServices;

namespace Seltenix.EcoTool
{
    /// <summary>
    /// A power scheme as the OSPowerUtils library takes it: id, name and the eight timeouts in seconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct PROFILE_SCHEME
    {
        /// <summary>
        /// Field order and types form the marshalled layout, so reordering or retyping any field
        /// changes what the native side reads.
        /// </summary>
        public ulong schemeId;
        public string name;
        public uint idleTimeoutAc;
        public uint videoTimeoutAc;
        public uint diskTimeoutAc;
        public uint hibernateTimeoutAc;
        public uint idleTimeoutDc;
        public uint videoTimeoutDc;
        public uint diskTimeoutDc;
        public uint hibernateTimeoutDc;
    }

    /// <summary>
    /// Extended window styles.
    /// </summary>
    public enum WS_EX
    {
        TRANSPARENT = 0x20
    }
}
