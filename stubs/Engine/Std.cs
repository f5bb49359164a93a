// Stand-in for the native C++ standard library types (MSVC x86 layouts) that the engine's managed
// code reads: std::string (24 bytes: 16-byte buffer, size at +16, capacity at +20) and shared_ptr
// (object at +0, control block at +4). Both hold 32-bit handles, never raw pointers, so the layouts
// stay the same on x64 and Arm. The remaining std types appear only in dead Module1 helpers.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace std
{
    /// <summary>std::string's _String_val: text up to 15 bytes inline, else a handle in _buf[0..3].</summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    public unsafe struct fq
    {
        internal fixed byte _buf[16];
        internal int _size;
        internal int _res;
        public sbyte* c_str() { return StandIn.Strings.CStr((fq*)Unsafe.AsPointer(ref this)); }
    }
    [StructLayout(LayoutKind.Sequential, Size = 24)] public struct cp { internal fq _val; }
    [StructLayout(LayoutKind.Sequential, Size = 24)] public struct istring { internal fq _val; }
    /// <summary>shared_ptr: object handle and control-block handle.</summary>
    [StructLayout(LayoutKind.Sequential)] public struct cw { internal int obj; internal int rep; }
    [StructLayout(LayoutKind.Sequential)] public struct cx { internal int obj; internal int rep; }
    [StructLayout(LayoutKind.Sequential)] public struct cy { internal int obj; internal int rep; }
    [StructLayout(LayoutKind.Sequential)] public struct cz { internal int obj; internal int rep; }
    [StructLayout(LayoutKind.Sequential)] public struct da { internal int obj; internal int rep; }
    public struct pr {} public struct ny {} public struct cr {} public struct pq {} public struct od {}
    public struct qe {} public struct qd {} public struct qc {} public struct nr {} public struct nq {}
    public struct nz {} public struct cu {} public struct qo {} public struct qf {} public struct pw {}
    public struct pu {} public struct pt {} public struct oe {} public struct nl {} public struct qm {}
    public struct pl {} public struct pj {} public struct nt {} public struct ns {} public struct qa {}
    public struct ps {} public struct pk {} public struct jk {} public struct qu {} public struct qt {}
    public struct qs {} public struct qr {} public struct ql {} public struct qk {} public struct qj {}
    public struct qi {} public struct qh {} public struct qg {} public struct px {} public struct qn {}
    public struct qb {} public struct pv {} public struct oc {} public struct ob {} public struct oa {}
    public struct nv {} public struct nu {} public struct ph {} public struct pf {} public struct pd {}
    public struct pb {} public struct oz {} public struct oh {} public struct og {} public struct no {}
    public struct nm {} public struct ct {}
    public struct _Ref_count_base {} public struct _Iterator_base0 {}
    // _Container_base0 and _Zero_then_variadic_args_t come from the devices stand-in (gardaLia.Devices).
}

/// <summary>std::string as the callback parameters name it.</summary>
[StructLayout(LayoutKind.Sequential, Size = 24)] public struct std_string { internal std.fq _val; }
