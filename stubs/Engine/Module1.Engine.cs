// Stand-in for the native functions the engine's managed code calls (the C++ side of the mixed-mode
// assembly): std::string c_str, delete, shared_ptr copy and release, signal disconnect, the WillowPM
// store, the data folder, engine destruction. The helpers only dead Module1 code calls do nothing.
using System.Runtime.InteropServices;

internal partial class Module1
{
    static unsafe int* traceSlot = (int*)NativeMemory.AllocZeroed(4);

    internal static unsafe sbyte* ask(std.fq* s) { return StandIn.Strings.CStr(s); }
    internal static unsafe void delete(void* p, uint size) { NativeMemory.Free(p); }
    internal static unsafe void* @new(uint size) { return NativeMemory.AllocZeroed(size); }
    /// <summary>shared_ptr release of a control block.</summary>
    internal static void bbx(uint rep) { StandIn.Shared.Release((int)rep); }
    internal static unsafe void bdm(CstiSignalConnection* c) { StandIn.Signals.Disconnect(c); }
    internal static unsafe std.cw* cgp(std.cw* c, std.cw* r) { StandIn.Shared.Assign((int*)c, (int*)r); return c; }
    internal static unsafe std.cx* cgn(std.cx* c, std.cx* r) { StandIn.Shared.Assign((int*)c, (int*)r); return c; }
    internal static unsafe std.cy* cgl(std.cy* c, std.cy* r) { StandIn.Shared.Assign((int*)c, (int*)r); return c; }
    internal static unsafe std.cz* cgj(std.cz* c, std.cz* r) { StandIn.Shared.Assign((int*)c, (int*)r); return c; }
    internal static unsafe WillowPM.PropertyManager* dae() { return StandIn.Host.PropertyManagerInstance(); }
    internal static unsafe void dbj(WillowPM.PropertyManager* pm) { StandIn.PropertyStore.Save(); }
    /// <summary>The slot the trace callback is written to; on x64 it holds a truncated pointer, so it is never called through.</summary>
    internal static unsafe void* dcx() { return traceSlot; }
    internal static unsafe void stiOSDynamicDataFolderSet(std.cp* folder) { StandIn.PropertyStore.DataFolder = StandIn.Strings.Read(folder); }
    internal static unsafe void DestroyVideophoneEngine(IstiVideophoneEngine* p) { StandIn.Host.Destroy(p); }
    internal static void av_register_all() { }
    internal static unsafe int atoi(sbyte* s) { int.TryParse(new string(s), out int v); return v; }

    // Called only from the dead helpers of Module1.
    internal static unsafe std.cp* asp(std.cp* c, std.cp* r) { StandIn.Strings.Write(c, StandIn.Strings.Read(r)); return c; }
    internal static void atm() { throw new System.OutOfMemoryException(); }
    internal static unsafe std.cp* bfq(std.cp* c, sbyte* s, uint n) { StandIn.Strings.Write(c, new string(s, 0, (int)n)); return c; }
    internal static unsafe std.cp* bfr(std.cp* c, std.cp* r) { return asp(c, r); }
    internal static unsafe int cfs(sbyte* a, uint an, sbyte* b, uint bn) { return string.CompareOrdinal(new string(a, 0, (int)an), new string(b, 0, (int)bn)); }
    internal static unsafe bool cod(sbyte* a, uint an, sbyte* b, uint bn) { return cfs(a, an, b, bn) == 0; }
    internal static unsafe void daz(CstiItemId* c, CstiItemId* r) { }
    internal static unsafe void cwl(CstiVPServiceRequest* c) { }
    internal static unsafe void dbl(ContactListItem* o, std.cr* c) { }
    internal static unsafe void bzf(std.nq* c) { }
    internal static unsafe void bzg(std.nr* c) { }
    internal static unsafe void chr(std.qc* c) { }
    internal static unsafe void chs(std.qd* c) { }
    internal static unsafe void cht(std.qe* c) { }
    internal static unsafe void chu(std.qf* c) { }
    internal static unsafe void chv(std.qg* c) { }
    internal static unsafe void ckj(std.qm* c) { }
    internal static unsafe void ckn(CstiCoreResponse.SAgreement* c) { }
    internal static unsafe void cgt(std.ps* c) { }
    internal static unsafe void cgu(std.pt* c) { }
    internal static unsafe void cbs(std.ob* c) { }
    internal static unsafe void ckf(std.qk* c, std.qk* o) { }
    internal static unsafe void ckd(std.qj* c, std.qj* o) { }
    internal static unsafe void ckb(std.qi* c, std.qi* o) { }
    internal static unsafe void cjz(std.qh* c, std.qh* o) { }
}

/// <summary>The native operator new/delete the error-lookup classes call.</summary>
internal static unsafe class Native
{
    internal static void* @new(uint size) { return NativeMemory.AllocZeroed(size); }
    internal static void delete(void* p, uint size) { NativeMemory.Free(p); }
}
