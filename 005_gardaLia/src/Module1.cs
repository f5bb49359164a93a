internal unsafe partial class Module1
{
    /// <summary>
    /// Returns its argument unchanged. The Forward, Move and AddressOf overloads in this class all
    /// work this way, so none of them copies, moves or checks the object behind the pointer.
    /// </summary>
    internal static gardaLia.Players.bs.__l2.gt* Forward(gardaLia.Players.bs.__l2.gt* _Arg)
    {
        gardaLia.Players.bs.__l2.gt* a = _Arg;
        return a;
    }

    internal static gardaLia.Players.br.__l2.gs* AddressOf(gardaLia.Players.br.__l2.gs* _Val)
    {
        gardaLia.Players.br.__l2.gs* a = _Val;
        return a;
    }

    /// <summary>
    /// Each Destroy overload hands the object's address to its own helper and returns nothing.
    /// Which helper is called depends only on the pointer type of the argument.
    /// </summary>
    internal static void Destroy(gardaLia.Players.br.__l2.gs* _Obj)
    {
        ati(_Obj);
    }

    internal static gardaLia.Players.br.__l2.gs* Forward(gardaLia.Players.br.__l2.gs* _Arg)
    {
        gardaLia.Players.br.__l2.gs* a = _Arg;
        return a;
    }

    internal static gardaLia.Players.bt.__l2.gr* AddressOf(gardaLia.Players.bt.__l2.gr* _Val)
    {
        gardaLia.Players.bt.__l2.gr* a = _Val;
        return a;
    }

    internal static void Destroy(gardaLia.Players.bt.__l2.gr* _Obj)
    {
        atf(_Obj);
    }

    internal static gardaLia.Players.bt.__l2.gr* Forward(gardaLia.Players.bt.__l2.gr* _Arg)
    {
        gardaLia.Players.bt.__l2.gr* a = _Arg;
        return a;
    }

    internal static gardaLia.Players.bu.__l2.gq* AddressOf(gardaLia.Players.bu.__l2.gq* _Val)
    {
        gardaLia.Players.bu.__l2.gq* a = _Val;
        return a;
    }

    internal static void Destroy(gardaLia.Players.bu.__l2.gq* _Obj)
    {
        atc(_Obj);
    }

    internal static gardaLia.Players.bu.__l2.gq* Forward(gardaLia.Players.bu.__l2.gq* _Arg)
    {
        gardaLia.Players.bu.__l2.gq* a = _Arg;
        return a;
    }

    internal static gardaLia.Players.bq.__l2.gp* AddressOf(gardaLia.Players.bq.__l2.gp* _Val)
    {
        gardaLia.Players.bq.__l2.gp* a = _Val;
        return a;
    }

    internal static void Destroy(gardaLia.Players.bq.__l2.gp* _Obj)
    {
        asz(_Obj);
    }

    internal static gardaLia.Players.bq.__l2.gp* Forward(gardaLia.Players.bq.__l2.gp* _Arg)
    {
        gardaLia.Players.bq.__l2.gp* a = _Arg;
        return a;
    }

    internal static gardaLia.Players.bp.__l2.go* AddressOf(gardaLia.Players.bp.__l2.go* _Val)
    {
        gardaLia.Players.bp.__l2.go* a = _Val;
        return a;
    }

    internal static void Destroy(gardaLia.Players.bp.__l2.go* _Obj)
    {
        asw(_Obj);
    }

    internal static gardaLia.Players.bp.__l2.go* Forward(gardaLia.Players.bp.__l2.go* _Arg)
    {
        gardaLia.Players.bp.__l2.go* a = _Arg;
        return a;
    }

    internal static gardaLia.Players.bv.__l2.gm* AddressOf(gardaLia.Players.bv.__l2.gm* _Val)
    {
        gardaLia.Players.bv.__l2.gm* a = _Val;
        return a;
    }

    internal static void Destroy(gardaLia.Players.bv.__l2.gm* _Obj)
    {
        ask(_Obj);
    }

    /// <summary>
    /// Treats the first 32 bits of the guard as a pointer. When that value is nonzero, it passes
    /// the pointer and the byte size 56 to bdq; a zero value skips the call, so an empty guard is
    /// ignored.
    /// </summary>
    internal static void ReleaseGuard(std.bw.__l2._Guard_type* a)
    {
        if (*(int*)a != 0)
        {
            bdq((void*)*(int*)a, 56);
        }
    }

    /// <summary>
    /// Copies field by field through byte offsets: a 32-bit int at offset 0 and a float at offset
    /// 4. It returns the destination so calls can be chained.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    internal static gardaLia.Players.bs.__l2.gt* Assign(gardaLia.Players.bs.__l2.gt* a, gardaLia.Players.bs.__l2.gt* A_0)
    {
        *(int*)a = *(int*)A_0;
        *(float*)((byte*)a + 4) = *(float*)((byte*)A_0 + 4);
        return a;
    }

    /// <summary>
    /// Copies three fields at offsets 0, 8 and 16 (int, long, byte). The bytes between them are
    /// left untouched.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    internal static gardaLia.Players.br.__l2.gs* Assign(gardaLia.Players.br.__l2.gs* a, gardaLia.Players.br.__l2.gs* A_0)
    {
        *(int*)a = *(int*)A_0;
        *(long*)((byte*)a + 8) = *(long*)((byte*)A_0 + 8);
        *(byte*)((byte*)a + 16) = *(byte*)((byte*)A_0 + 16);
        return a;
    }

    /// <summary>
    /// Only the first 32-bit field is copied; the gq, gp and go overloads below do the same.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    internal static gardaLia.Players.bt.__l2.gr* Assign(gardaLia.Players.bt.__l2.gr* a, gardaLia.Players.bt.__l2.gr* A_0)
    {
        *(int*)a = *(int*)A_0;
        return a;
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    internal static gardaLia.Players.bu.__l2.gq* Assign(gardaLia.Players.bu.__l2.gq* a, gardaLia.Players.bu.__l2.gq* A_0)
    {
        *(int*)a = *(int*)A_0;
        return a;
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    internal static gardaLia.Players.bq.__l2.gp* Assign(gardaLia.Players.bq.__l2.gp* a, gardaLia.Players.bq.__l2.gp* A_0)
    {
        *(int*)a = *(int*)A_0;
        return a;
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    internal static gardaLia.Players.bp.__l2.go* Assign(gardaLia.Players.bp.__l2.go* a, gardaLia.Players.bp.__l2.go* A_0)
    {
        *(int*)a = *(int*)A_0;
        return a;
    }

    internal static gardaLia.Players.bs.__l2.gt* Move(gardaLia.Players.bs.__l2.gt* _Arg)
    {
        gardaLia.Players.bs.__l2.gt* a = _Arg;
        return a;
    }

    internal static gardaLia.Players.br.__l2.gs* Move(gardaLia.Players.br.__l2.gs* _Arg)
    {
        gardaLia.Players.br.__l2.gs* a = _Arg;
        return a;
    }

    internal static gardaLia.Players.bt.__l2.gr* Move(gardaLia.Players.bt.__l2.gr* _Arg)
    {
        gardaLia.Players.bt.__l2.gr* a = _Arg;
        return a;
    }

    internal static gardaLia.Players.bu.__l2.gq* Move(gardaLia.Players.bu.__l2.gq* _Arg)
    {
        gardaLia.Players.bu.__l2.gq* a = _Arg;
        return a;
    }

    internal static gardaLia.Players.bq.__l2.gp* Move(gardaLia.Players.bq.__l2.gp* _Arg)
    {
        gardaLia.Players.bq.__l2.gp* a = _Arg;
        return a;
    }

    internal static gardaLia.Players.bp.__l2.go* Move(gardaLia.Players.bp.__l2.go* _Arg)
    {
        gardaLia.Players.bp.__l2.go* a = _Arg;
        return a;
    }

    internal static gardaLia.Players.bv.__l2.gm* Move(gardaLia.Players.bv.__l2.gm* _Arg)
    {
        gardaLia.Players.bv.__l2.gm* a = _Arg;
        return a;
    }

    internal static std.hl* Forward(std.hl* _Arg)
    {
        std.hl* a = _Arg;
        return a;
    }

    /// <summary>
    /// The forwarded allocator value is discarded. Only the string part at the start of the pair is
    /// set up by bbt, and the same pointer is returned.
    /// </summary>
    internal static std.hk* ConstructPair(std.hk* a, std._One_then_variadic_args_t __unnamed000, std.hl* _Val1)
    {
        Forward(_Val1);

        bbt((std.ia*)a);
        return a;
    }

    /// <summary>
    /// A small string keeps its characters inline at the object's own address. A large one stores
    /// the address of a separate buffer in its first 4 bytes, and that address is read as a 32-bit
    /// value.
    /// </summary>
    internal static sbyte* GetPointer(std.ia* a)
    {
        sbyte* b = (sbyte*)a;
        if (IsLargeString(a))
        {
            b = Unfancy((sbyte*)*(int*)a);
        }

        sbyte* i = b;
        return i;
    }

    internal static std.ia* AddressOf(std.ia* _Val)
    {
        std.ia* a = _Val;
        return a;
    }

    /// <summary>
    /// Empty body, so swapping through this proxy base has no effect; the std.gk overload only
    /// casts and delegates here.
    /// </summary>
    internal static void SwapProxies(std._Container_base0* a, std._Container_base0* A_0) { }

    internal static void SwapProxies(std.gk* a, std.gk* _Right)
    {
        SwapProxies((std._Container_base0*)a, (std._Container_base0*)_Right);
    }

    internal static sbyte** Forward(sbyte** _Arg)
    {
        sbyte** a = _Arg;
        return a;
    }

    internal static void ConstructPointer(sbyte** _Obj, sbyte** a)
    {
        *(int*)@new(4, (void*)AddressOf(_Obj)) = *(int*)Forward(a);
    }

    internal static char** AddressOf(char** _Val)
    {
        char** a = _Val;
        return a;
    }

    internal static char** Forward(char** _Arg)
    {
        char** a = _Arg;
        return a;
    }

    internal static void ConstructPointer(char** _Obj, char** a)
    {
        *(int*)@new(4, (void*)AddressOf(_Obj)) = *(int*)Forward(a);
    }

    /// <summary>
    /// Converts a wide-character count to bytes at 2 bytes each. Counts above 2147483647 would
    /// overflow when doubled in 32 bits, so bcr is called first in that case; for example, 10
    /// characters give 20 bytes.
    /// </summary>
    internal static uint GetWideCharBytes(uint _Count)
    {
        uint a;
        if (_Count > 2147483647)
        {
            bcr();
        }

        a = _Count * 2;
        return a;
    }

    /// <summary>
    /// The allocator argument is not used; the byte count comes from GetWideCharBytes and goes to
    /// the shared AllocateBytes path.
    /// </summary>
    internal static char* Allocate(std.hb* a, uint _Count)
    {
        char* b = (char*)AllocateBytes(GetWideCharBytes(_Count));
        return b;
    }

    internal static char* AllocateCount(std.hb* _Al, uint* _Count)
    {
        char* a = Allocate(_Al, (uint)(*(int*)_Count));
        return a;
    }

    /// <summary>
    /// Allocates one element more than the stated capacity, then restores the caller's value. For a
    /// capacity of 10 the call requests 11 wide characters, which is 22 bytes, and the capacity
    /// still reads 10 afterwards; DeallocateForCapacity frees the matching capacity + 1.
    /// </summary>
    internal static char* AllocateForCapacity(std.hb* _Al, uint* _Capacity)
    {
        *(int*)_Capacity += 1;
        char* a = default;
        a = AllocateCount(_Al, _Capacity);

        *(int*)_Capacity -= 1;
        char* b = a;
        return b;
    }

    /// <summary>
    /// Copies _Count two-byte characters with memcpy, so the source and destination ranges must not
    /// overlap. It returns the destination start.
    /// </summary>
    internal static char* Copy(char* _First1, char* _First2, uint _Count)
    {
        memcpy(_First1, _First2, _Count * 2);
        char* a = _First1;
        return a;
    }

    /// <summary>
    /// This limit equals the largest count GetWideCharBytes accepts without calling bcr.
    /// </summary>
    internal static uint MaxSize(std.hb* A_0)
    {
        uint a = 2147483647;
        return a;
    }

    /// <summary>
    /// Unlike the one-argument form, this overload builds a fresh allocator part through
    /// ConstructAllocator before setting up the string with bbt.
    /// </summary>
    internal static std.hk* ConstructPair(std.hk* a, std._Zero_then_variadic_args_t A_0)
    {
        ConstructAllocator((std.hl*)a);

        bbt((std.ia*)a);
        return a;
    }

    internal static std.hb* GetAllocator(std.ic* a)
    {
        std.hb* b = (std.hb*)a;
        return b;
    }

    internal static std.hb* GetAllocator(std.gl* a)
    {
        std.hb* b = GetAllocator((std.ic*)a);
        return b;
    }

    internal static std.hb* Forward(std.hb* _Arg)
    {
        std.hb* a = _Arg;
        return a;
    }

    /// <summary>
    /// Same pattern as the std.hk overload: the allocator is forwarded and dropped, and bax
    /// initialises the wide string part.
    /// </summary>
    internal static std.ic* ConstructPair(std.ic* a, std._One_then_variadic_args_t __unnamed000, std.hb* _Val1)
    {
        Forward(_Val1);

        bax((std.id*)a);
        return a;
    }

    /// <summary>
    /// The size is the 32-bit field at offset 16. IsLargeString reads the neighbouring field at
    /// offset 20.
    /// </summary>
    internal static uint GetSize(std.gk* a)
    {
        uint b = (uint)(*(int*)((byte*)a + 16));
        return b;
    }

    /// <summary>
    /// Placement form: it ignores the size and returns _Where, so no memory is allocated here.
    /// </summary>
    internal static void* @new(uint __unnamed000, void* _Where, bl.__clr_placement_new_t __unnamed002)
    {
        void* a = _Where;
        return a;
    }

    internal static void DestroyBuffer(std.id._Bxty* a) { }

    internal static void DestroyStringValue(std.id* a)
    {
        DestroyBuffer((std.id._Bxty*)a);
    }

    internal static void DestroyPair(std.ic* a)
    {
        DestroyStringValue((std.id*)a);
    }

    internal static std.hb* GetAllocatorConst(std.ic* a)
    {
        std.hb* b = (std.hb*)a;
        return b;
    }

    internal static std.hb* GetAllocatorConst(std.gl* a)
    {
        std.hb* b = GetAllocatorConst((std.ic*)a);
        return b;
    }

    /// <summary>
    /// The element count is doubled to a byte count before bdq is called. It must match the count
    /// used at allocation, which is why DeallocateForCapacity adds the same extra element.
    /// </summary>
    internal static void Deallocate(std.hb* a, char* _Ptr, uint _Count)
    {
        bdq(_Ptr, _Count * 2);
    }

    internal static void DeallocateForCapacity(std.hb* _Al, char* _Old_ptr, uint _Capacity)
    {
        Deallocate(_Al, _Old_ptr, _Capacity + 1);
    }

    internal static void DestroyPointer(char** _Obj) { }

    internal static void DestroyBufferPointer(std.id._Bxty* a)
    {
        DestroyPointer((char**)a);
    }

    internal static void AssignChar(char* _Left, char* _Right)
    {
        *(short*)_Left = *(short*)_Right;
    }

    /// <summary>
    /// The wide string counts as large when the 32-bit value at offset 20 exceeds 7; the narrow
    /// overload uses 15. Both thresholds match a 16-byte inline area, since (7 + 1) × 2 = 16 and 15
    /// + 1 = 16.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsLargeString(std.id* a)
    {
        int i;
        if ((uint)(*(int*)((byte*)a + 20)) > 7)
        {
            i = 1;
        }
        else
        {
            i = 0;
        }

        bool b = i != 0;
        return b;
    }

    internal static char* Unfancy(char* _Ptr)
    {
        char* a = _Ptr;
        return a;
    }

    /// <summary>
    /// For a large string the buffer address is read from the first 4 bytes; otherwise the
    /// characters start at the object itself. GetPointer(std.gl*) reaches this through a plain
    /// cast.
    /// </summary>
    internal static char* GetPointer(std.id* a)
    {
        char* b = (char*)a;
        if (IsLargeString(a))
        {
            b = Unfancy((char*)*(int*)a);
        }

        char* i = b;
        return i;
    }

    internal static char* GetPointer(std.gl* a)
    {
        char* b = GetPointer((std.id*)a);
        return b;
    }

    internal static sbyte* GetConstPointer(std.ia* a)
    {
        sbyte* b = (sbyte*)a;
        if (IsLargeString(a))
        {
            b = Unfancy((sbyte*)*(int*)a);
        }

        sbyte* i = b;
        return i;
    }

    internal static sbyte* GetConstPointer(std.gk* a)
    {
        sbyte* b = GetConstPointer((std.ia*)a);
        return b;
    }

    /// <summary>
    /// Returns the address 21 bytes past the start of the array. WriteUnsignedDigits then fills
    /// backwards from that end.
    /// </summary>
    internal static sbyte* GetBufferEnd(c.ih* _Array)
    {
        sbyte* a = (sbyte*)((byte*)_Array + 21);
        return a;
    }

    /// <summary>
    /// Writes decimal digits from right to left, moving the pointer back before each store and
    /// adding 48 to get the ASCII digit. For 305 it stores '5', '0', '3' and returns a pointer to
    /// '3'. Because the loop is a do-while, 0 still produces the single digit '0'.
    /// </summary>
    internal static sbyte* WriteUnsignedDigits(sbyte* _RNext, uint _UVal)
    {
        uint a;
        sbyte* b;
        a = _UVal;
        do
        {
            _RNext -= 1;
            *_RNext = (sbyte)(int)(a % 10 + 48);
            a /= 10;
        }
        while (a != 0);

        b = _RNext;
        return b;
    }

    internal static std.hl* ForwardConst(std.hl* _Arg)
    {
        std.hl* a = _Arg;
        return a;
    }

    /// <summary>
    /// Same as ConstructPair with a one-argument tag, except that the allocator goes through
    /// ForwardConst; its result is discarded.
    /// </summary>
    internal static std.hk* ConstructPairConst(std.hk* a, std._One_then_variadic_args_t __unnamed000, std.hl* _Val1)
    {
        ForwardConst(_Val1);

        bbt((std.ia*)a);
        return a;
    }

    internal static void VerifyRange(sbyte** _First, sbyte** _Last) { }

    /// <summary>
    /// Reads the 32-bit pointer stored in the iterator slot and returns it as a character pointer.
    /// </summary>
    internal static sbyte* UnwrapIterator(sbyte** _It)
    {
        sbyte* a = (sbyte*)*(int*)_It;
        return a;
    }

    internal static void AllocateProxy(std._Container_base0* a, std._Fake_allocator* A_0) { }

    internal static void OrphanStringValue(std.ia* a) { }

    /// <summary>
    /// Returns the proxy slot unchanged without storing the allocator or container in it.
    /// </summary>
    internal static std._Fake_proxy_ptr_impl* ConstructProxyPointer(std._Fake_proxy_ptr_impl* a,
        std._Fake_allocator* A_0, std._Container_base0* A_1)
    {
        return a;
    }

    internal static uint MaxSize(std.hl* A_0)
    {
        uint a = uint.MaxValue;
        return a;
    }

    internal static std.hl* GetAllocator(std.hk* a)
    {
        std.hl* b = (std.hl*)a;
        return b;
    }

    internal static std.hl* GetAllocator(std.gk* a)
    {
        std.hl* b = GetAllocator((std.hk*)a);
        return b;
    }

    /// <summary>
    /// Both values are compared as unsigned. A tie returns _Left, which Min also does, so equal
    /// inputs always yield the left pointer.
    /// </summary>
    internal static uint* Max(uint* _Left, uint* _Right)
    {
        uint* b;
        if ((uint)(*(int*)_Left) < (uint)(*(int*)_Right))
        {
            b = _Right;
        }
        else
        {
            b = _Left;
        }

        uint* a = b;
        return a;
    }

    internal static uint* Min(uint* _Left, uint* _Right)
    {
        uint* b;
        if ((uint)(*(int*)_Right) < (uint)(*(int*)_Left))
        {
            b = _Right;
        }
        else
        {
            b = _Left;
        }

        uint* a = b;
        return a;
    }

    internal static int MaxDifference()
    {
        int a;
        a = 2147483647;
        return a;
    }

    internal static void DestroyException(std.bad_array_new_length* a)
    {
        DestroyException((std.bad_alloc*)a);
    }

    internal static void DestroyException(std.bad_alloc* a)
    {
        bdz((std.exception*)a);
    }

    /// <summary>
    /// Over-allocates by 35 bytes (calling bcr if the addition wraps) and aligns the result down to
    /// a multiple of 32 by clearing the low five bits. For example, if NewBytes returns 4100, then
    /// 4100 + 35 = 4135 rounds down to 4128. The raw address 4100 is stored in the 4 bytes just
    /// below it, at 4124, for AdjustLargeDeallocation to recover.
    /// </summary>
    internal static void* AllocateLarge(uint _Bytes)
    {
        uint a;
        void* b;
        uint i = _Bytes + 35;
        if (i <= _Bytes)
        {
            bcr();
        }

        a = (uint)NewBytes(i);
        if (a == 0)
        {
            // A zero address from NewBytes leads to _invoke_watson instead of the alignment steps.
            _invoke_watson(null, null, null, 0u, 0u);
        }

        b = (void*)((a + 35) & 4294967264);
        *(int*)((byte*)b + unchecked((int)(4 * -1))) = (int)a;
        void* p = b;
        return p;
    }

    internal static void* NewBytes(uint _Bytes)
    {
        void* a = @new(_Bytes);
        return a;
    }

    /// <summary>
    /// A zero request returns null without allocating. Requests of 4096 bytes or more take the
    /// aligned AllocateLarge path, and smaller ones go straight to NewBytes. Freeing must take the
    /// matching route so AdjustLargeDeallocation sees the stored raw address.
    /// </summary>
    internal static void* AllocateBytes(uint _Bytes)
    {
        void* a;
        if (_Bytes == 0)
        {
            a = default;
        }
        else if (_Bytes >= 4096)
        {
            a = AllocateLarge(_Bytes);
        }
        else
        {
            a = NewBytes(_Bytes);
        }

        return a;
    }

    /// <summary>
    /// Narrow characters take one byte each, so the count is already the byte count.
    /// </summary>
    internal static uint GetCharBytes(uint _Count)
    {
        uint a;
        a = _Count;
        return a;
    }

    internal static sbyte* Allocate(std.hl* a, uint _Count)
    {
        sbyte* b = (sbyte*)AllocateBytes(GetCharBytes(_Count));
        return b;
    }

    internal static sbyte* AllocateCount(std.hl* _Al, uint* _Count)
    {
        sbyte* a = Allocate(_Al, (uint)(*(int*)_Count));
        return a;
    }

    /// <summary>
    /// Narrow counterpart of the wide AllocateForCapacity: it requests capacity + 1 bytes and
    /// restores the caller's capacity afterwards.
    /// </summary>
    internal static sbyte* AllocateForCapacity(std.hl* _Al, uint* _Capacity)
    {
        *(int*)_Capacity += 1;
        sbyte* a = default;
        a = AllocateCount(_Al, _Capacity);

        *(int*)_Capacity -= 1;
        sbyte* b = a;
        return b;
    }

    internal static void* @new(uint _Size, void* _Where)
    {
        void* a = _Where;
        return a;
    }

    internal static sbyte** AddressOf(sbyte** _Val)
    {
        sbyte** a = _Val;
        return a;
    }

    internal static sbyte** ForwardConst(sbyte** _Arg)
    {
        sbyte** a = _Arg;
        return a;
    }

    /// <summary>
    /// Like ConstructPointer, this copies a 32-bit pointer value into the slot at _Obj; the const
    /// forwarding changes nothing.
    /// </summary>
    internal static void ConstructPointerConst(sbyte** _Obj, sbyte** a)
    {
        *(int*)@new(4, (void*)AddressOf(_Obj)) = *(int*)ForwardConst(a);
    }

    /// <summary>
    /// Byte-for-byte memcpy of _Count narrow characters, so the ranges must not overlap.
    /// </summary>
    internal static sbyte* Copy(sbyte* _First1, sbyte* _First2, uint _Count)
    {
        memcpy(_First1, _First2, _Count);
        sbyte* a = _First1;
        return a;
    }

    internal static sbyte* Unfancy(sbyte* _Ptr)
    {
        sbyte* a = _Ptr;
        return a;
    }

    internal static void ReleaseProxyPointer(std._Fake_proxy_ptr_impl* a) { }

    internal static uint ConvertLength(uint _Len)
    {
        uint a = _Len;
        return a;
    }

    internal static std.hl* ConstructAllocator(std.hl* a)
    {
        return a;
    }

    internal static void DestroyBuffer(std.ia._Bxty* a) { }

    internal static void DestroyStringValue(std.ia* a)
    {
        DestroyBuffer((std.ia._Bxty*)a);
    }

    internal static void DestroyPair(std.hk* a)
    {
        DestroyStringValue((std.ia*)a);
    }

    internal static void OrphanAll(std._Container_base0* a) { }

    /// <summary>
    /// A narrow string is large once the 32-bit value at offset 20 exceeds 15. At 15 or below,
    /// GetPointer and GetConstPointer return the object's own address.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsLargeString(std.ia* a)
    {
        int i;
        if ((uint)(*(int*)((byte*)a + 20)) > 15)
        {
            i = 1;
        }
        else
        {
            i = 0;
        }

        bool b = i != 0;
        return b;
    }

    internal static std.hl* GetAllocatorConst(std.hk* a)
    {
        std.hl* b = (std.hl*)a;
        return b;
    }

    internal static std.hl* GetAllocatorConst(std.gk* a)
    {
        std.hl* b = GetAllocatorConst((std.hk*)a);
        return b;
    }

    /// <summary>
    /// Reverses AllocateLarge. It adds the 35 bytes of padding back to the size, reads the raw
    /// address stored 4 bytes below the aligned pointer, and checks that the gap is between 4 and
    /// 35. In the 4100/4128 example the gap is 28, so the check passes and *_Ptr becomes 4100.
    /// </summary>
    internal static void AdjustLargeDeallocation(void** _Ptr, uint* _Bytes)
    {
        *(int*)_Bytes += 35;
        uint a, b;
        uint* i = (uint*)*(int*)_Ptr;
        b = (uint)(*(int*)((byte*)i + unchecked((int)(4 * -1))));
        a = (uint)(*(int*)_Ptr) - b;

        if (a < 4 || a > 35)
        {
            // A gap outside 4 to 35 means the stored address does not belong to an aligned block,
            // and _invoke_watson is called before the pointer is replaced.
            _invoke_watson(null, null, null, 0u, 0u);
        }

        *(int*)_Ptr = (int)b;
    }

    /// <summary>
    /// Narrow characters are one byte each, so _Count goes to bdq unchanged.
    /// </summary>
    internal static void Deallocate(std.hl* a, sbyte* _Ptr, uint _Count)
    {
        bdq(_Ptr, _Count);
    }

    internal static void DeallocateForCapacity(std.hl* _Al, sbyte* _Old_ptr, uint _Capacity)
    {
        Deallocate(_Al, _Old_ptr, _Capacity + 1);
    }

    internal static void DestroyPointer(sbyte** _Obj) { }

    internal static void DestroyBufferPointer(std.ia._Bxty* a)
    {
        DestroyPointer((sbyte**)a);
    }

    internal static void AssignChar(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    internal static void** ToVoidPointer(IMFTransform** pp)
    {
        void** a = (void**)pp;
        return a;
    }

    /// <summary>
    /// Puts unHigh in the upper 32 bits and unLow in the lower 32. For example, 1920 and 1080 give
    /// (1920 &lt;&lt; 32) | 1080; HI32 and LO32 undo this split.
    /// </summary>
    internal static ulong Pack2UINT32AsUINT64(uint unHigh, uint unLow)
    {
        ulong a = ((ulong)unHigh << 32) | unLow;
        return a;
    }

    /// <summary>
    /// Width and height go to MFSetAttribute2UINT32asUINT64 in that order, and its HRESULT is
    /// returned unchanged.
    /// </summary>
    internal static int MFSetAttributeSize(IMFAttributes* pAttributes, _GUID* guidKey, uint unWidth, uint unHeight)
    {
        int a = MFSetAttribute2UINT32asUINT64(pAttributes, guidKey, unWidth, unHeight);
        return a;
    }

    /// <summary>
    /// Swaps so that A is not smaller than B, then runs Euclid's remainder loop. Gcd(12, 18) first
    /// becomes (18, 12), then (12, 6), then (6, 0), and returns 6. Gcd(0, 0) returns 0.
    /// </summary>
    internal static int Gcd(int A, int B)
    {
        int a;
        if (A < B)
        {
            a = A;
            A = B;
            B = a;
        }

        while (B != 0)
        {
            a = A % B;
            A = B;
            B = a;
        }

        int p = A;
        return p;
    }

    /// <summary>
    /// The signed 16-bit value at offset 2 is the whole part and the unsigned 16-bit value at
    /// offset 0 is the fraction over 65536. Whole part 1 with fraction 32768 gives 1.5.
    /// </summary>
    internal static float OffsetToFloat(_MFOffset* offset)
    {
        float a = (float)((float)(*(short*)((byte*)offset + 2)) + (float)(*(ushort*)offset) / 65536d);
        return a;
    }

    /// <summary>
    /// Entries are 112 bytes each, starting 16 bytes into the array. Index 2 is at offset 16 + 224
    /// = 240, and no bound is checked.
    /// </summary>
    internal static CAMDDrawMonitorInfo* MonitorAt(CMonitorArray* a, int i)
    {
        CAMDDrawMonitorInfo* b = (CAMDDrawMonitorInfo*)((byte*)a + 16 + (i * 112));
        return b;
    }

    /// <summary>
    /// Returns the same fixed negative HRESULT without reading the presenter or touching the output
    /// pointer. Negative values signal failure to COM callers, and every Get, Set and Repaint
    /// method down to SetVideoPosition does likewise.
    /// </summary>
    internal static int GetAspectRatioMode(DX11VideoRenderer.CPresenter* a, uint* pdwAspectRatioMode)
    {
        int b = -2147467263;
        return b;
    }

    internal static int GetBorderColor(DX11VideoRenderer.CPresenter* a, uint* pClr)
    {
        int b = -2147467263;
        return b;
    }

    internal static int GetCurrentImage(DX11VideoRenderer.CPresenter* a, tagBITMAPINFOHEADER* pBih, byte** pDib, uint* pcbDib, long* pTimestamp)
    {
        int b = -2147467263;
        return b;
    }

    internal static int GetIdealVideoSize(DX11VideoRenderer.CPresenter* a, tagSIZE* pszMin, tagSIZE* pszMax)
    {
        int b = -2147467263;
        return b;
    }

    internal static int GetNativeVideoSize(DX11VideoRenderer.CPresenter* a, tagSIZE* pszVideo, tagSIZE* pszARVideo)
    {
        int b = -2147467263;
        return b;
    }

    internal static int GetRenderingPrefs(DX11VideoRenderer.CPresenter* a, uint* pdwRenderFlags)
    {
        int b = -2147467263;
        return b;
    }

    internal static int GetVideoPosition(DX11VideoRenderer.CPresenter* a, MFVideoNormalizedRect* pnrcSource, tagRECT* prcDest)
    {
        int b = -2147467263;
        return b;
    }

    internal static int GetVideoWindow(DX11VideoRenderer.CPresenter* a, HWND__** phwndVideo)
    {
        int b = -2147467263;
        return b;
    }

    internal static int RepaintVideo(DX11VideoRenderer.CPresenter* a)
    {
        int b = -2147467263;
        return b;
    }

    internal static int SetAspectRatioMode(DX11VideoRenderer.CPresenter* a, uint dwAspectRatioMode)
    {
        int b = -2147467263;
        return b;
    }

    internal static int SetBorderColor(DX11VideoRenderer.CPresenter* a, uint Clr)
    {
        int b = -2147467263;
        return b;
    }

    internal static int SetRenderingPrefs(DX11VideoRenderer.CPresenter* a, uint dwRenderingPrefs)
    {
        int b = -2147467263;
        return b;
    }

    internal static int SetVideoPosition(DX11VideoRenderer.CPresenter* a, MFVideoNormalizedRect* pnrcSource, tagRECT* prcDest)
    {
        int b = -2147467263;
        return b;
    }

    /// <summary>
    /// Passes the interface to amp as an IUnknown and returns the same pointer for chaining.
    /// </summary>
    internal static IMFVideoDisplayControl* AddRef(IMFVideoDisplayControl* a)
    {
        amp((IUnknown*)a);
        return a;
    }

    internal static IMFD3DImageHelper* AddRef(IMFD3DImageHelper* a)
    {
        amp((IUnknown*)a);
        return a;
    }

    /// <summary>
    /// Reads the 32-bit field at offset 120 of the presenter.
    /// </summary>
    internal static int GetPresenterValue(DX11VideoRenderer.CPresenter* a)
    {
        int b = *(int*)((byte*)a + 120);
        return b;
    }

    /// <summary>
    /// Rescales the image width as MulDiv(width × origHeight, arWidth, arHeight × origWidth). The
    /// first product is taken in 32 bits before MulDiv widens it. For a 720×480 image with aspect
    /// 16×9 and an original of 720×480, the width becomes 853 and the height stays 480.
    /// </summary>
    internal static void AspectRatioCorrectSize(DX11VideoRenderer.CPresenter* a, tagSIZE* lpSizeImage, tagSIZE* sizeAr, tagSIZE* sizeOrig, int ScaleXorY)
    {
        int b, i, p;
        int s = *(int*)sizeAr;
        p = *(int*)((byte*)sizeAr + 4);
        b = *(int*)sizeOrig;
        i = *(int*)((byte*)sizeOrig + 4);
        int t;
        int u = *(int*)lpSizeImage;
        t = *(int*)((byte*)lpSizeImage + 4);

        *(int*)lpSizeImage = MulDiv(u * i, s, p * b);

        // With ScaleXorY set, a width that shrank below the original width is pinned back to it,
        // and the height is recomputed with the inverse ratio.
        if (ScaleXorY != 0 && *(int*)lpSizeImage < b)
        {
            *(int*)lpSizeImage = b;
            *(int*)((byte*)lpSizeImage + 4) = MulDiv(t * b, p, s * i);
        }
    }

    /// <summary>
    /// Fills pDst with the client area of the window whose handle is stored at offset 72. It
    /// returns IsRectEmpty's result, so nonzero means empty.
    /// </summary>
    internal static int IsClientRectEmpty(DX11VideoRenderer.CPresenter* a, tagRECT* pDst)
    {
        GetClientRect((HWND__*)*(int*)((byte*)a + 72), pDst);
        int b = IsRectEmpty(pDst);
        return b;
    }

    /// <summary>
    /// A nonzero field at offset 40 makes this return a fixed negative HRESULT, otherwise 0.
    /// Callers can stop on the failure value.
    /// </summary>
    internal static int CheckShutdown(DX11VideoRenderer.CPresenter* a)
    {
        int b;

        if (*(int*)((byte*)a + 40) != 0)
        {
            b = -1072873851;
        }
        else
        {
            b = 0;
        }

        return b;
    }

    /// <summary>
    /// Fits the source rectangle inside the destination while keeping the source's width-to-height
    /// ratio, then centres it. For a 640×480 source in a 1920×1080 destination, the scaled width
    /// 1440 fits. The result is 1440×1080, offset 240 from the destination's left edge and 0 from
    /// its top.
    /// </summary>
    internal static void LetterBoxDestinationRect(DX11VideoRenderer.CPresenter* a, tagRECT* lprcLBDst, tagRECT* rcSrc, tagRECT* rcDst)
    {
        int b, i, p, s, t;

        int u = *(int*)((byte*)rcSrc + 8) - *(int*)rcSrc;
        t = *(int*)((byte*)rcSrc + 12) - *(int*)((byte*)rcSrc + 4);
        s = *(int*)((byte*)rcDst + 8) - *(int*)rcDst;
        p = *(int*)((byte*)rcDst + 12) - *(int*)((byte*)rcDst + 4);

        {
            i = 0;
            b = 0;

            // If the source, scaled to the full destination height, is no wider than the
            // destination, height decides the fit. Otherwise width decides and the height is
            // derived from it.
            if (MulDiv(u, p, t) <= s)
            {
                i = MulDiv(p, u, t);
                b = p;
            }
            else
            {
                i = s;
                b = MulDiv(s, t, u);
            }

            *(int*)lprcLBDst = *(int*)rcDst + ((s - i) / 2);
            *(int*)((byte*)lprcLBDst + 8) = *(int*)lprcLBDst + i;
            *(int*)((byte*)lprcLBDst + 4) = *(int*)((byte*)rcDst + 4) + ((p - b) / 2);
            *(int*)((byte*)lprcLBDst + 12) = *(int*)((byte*)lprcLBDst + 4) + b;
        }
    }

    /// <summary>
    /// Divides both terms by their Gcd; 12/18 becomes 2/3. Both inputs must not be zero together,
    /// because Gcd(0, 0) is 0 and the divisions would then divide by zero.
    /// </summary>
    internal static void ReduceToLowestTerms(DX11VideoRenderer.CPresenter* a, int NumeratorIn, int DenominatorIn, int* pNumeratorOut, int* pDenominatorOut)
    {
        int b = Gcd(NumeratorIn, DenominatorIn);
        *pNumeratorOut = NumeratorIn / b;
        *pDenominatorOut = DenominatorIn / b;
    }

    /// <summary>
    /// Stores the interface pointer at offset 152 (156 minus 4) without calling AddRef on it, then
    /// reports success.
    /// </summary>
    internal static int SetNotifyBuffer(DX11VideoRenderer.CPresenter* a, IMFNotifyD3DBuffer* interop)
    {
        *(int*)((byte*)a - 4 + 156) = (int)interop;
        int b = 0;
        return b;
    }

    internal static void** ToVoidPointer(ID3D11Resource** pp)
    {
        void** a = (void**)pp;
        return a;
    }

    /// <summary>
    /// MFGetAttributeRatio and MFGetAttributeSize both delegate to the same unpacking call. They
    /// differ only in the names of their output parameters.
    /// </summary>
    internal static int MFGetAttributeRatio(IMFAttributes* pAttributes, _GUID* guidKey, uint* punNumerator, uint* punDenominator)
    {
        int a = MFGetAttribute2UINT32asUINT64(pAttributes, guidKey, punNumerator, punDenominator);
        return a;
    }

    internal static uint HI32(ulong unPacked)
    {
        uint a = (uint)(unPacked >> 32);
        return a;
    }

    internal static uint LO32(ulong unPacked)
    {
        uint a = (uint)unPacked;
        return a;
    }

    /// <summary>
    /// Splits the 64-bit value into its upper and lower 32 bits, the inverse of
    /// Pack2UINT32AsUINT64.
    /// </summary>
    internal static void Unpack2UINT32AsUINT64(ulong unPacked, uint* punHigh, uint* punLow)
    {
        *(int*)punHigh = (int)HI32(unPacked);
        *(int*)punLow = (int)(LO32(unPacked));
    }

    internal static int MFGetAttributeSize(IMFAttributes* pAttributes, _GUID* guidKey, uint* punWidth, uint* punHeight)
    {
        int a = MFGetAttribute2UINT32asUINT64(pAttributes, guidKey, punWidth, punHeight);
        return a;
    }

    /// <summary>
    /// Always reports flags 0 and queue 5, and returns success.
    /// </summary>
    internal static int GetParameters(DX11VideoRenderer.CScheduler.OnTimerAsyncCallback* a, uint* pdwFlags, uint* pdwQueue)
    {
        *(int*)pdwFlags = 0;
        *(int*)pdwQueue = 5;
        return 0;
    }

    /// <summary>
    /// Forwards the async result to bin together with the owning scheduler. It returns 0 whatever
    /// bin does.
    /// </summary>
    internal static int Invoke(DX11VideoRenderer.CScheduler.OnTimerAsyncCallback* a, IMFAsyncResult* pResult)
    {
        bin(GetScheduler(a), pResult);

        int b = 0;
        return b;
    }

    /// <summary>
    /// The callback object sits 4 bytes into its scheduler, so subtracting 4 recovers the
    /// containing scheduler.
    /// </summary>
    internal static DX11VideoRenderer.CScheduler* GetScheduler(DX11VideoRenderer.CScheduler.OnTimerAsyncCallback* a)
    {
        DX11VideoRenderer.CScheduler* b = (DX11VideoRenderer.CScheduler*)((byte*)a - 4);
        return b;
    }

    /// <summary>
    /// The timer handle at offset 76 is cancelled, closed and then zeroed, so a second call skips
    /// that block. The sample queue at offset 20 is then cleared, timeEndPeriod(1) is called, and
    /// bio releases the clock slot at offset 68. The result is always 0.
    /// </summary>
    internal static int StopScheduler(DX11VideoRenderer.CScheduler* a)
    {
        if (*(int*)((byte*)a + 76) != 0)
        {
            CancelWaitableTimer((void*)*(int*)((byte*)a + 76));
            CloseHandle((void*)*(int*)((byte*)a + 76));
            *(int*)((byte*)a + 76) = 0;
        }
        ClearSamples((DX11VideoRenderer.db*)((byte*)a + 20));
        // By the Windows multimedia timer rules, each timeEndPeriod(1) must match an earlier
        // timeBeginPeriod(1) with the same value.
        timeEndPeriod(1);
        bio((IMFClock**)((byte*)a + 68));
        int b = 0;
        return b;
    }

    /// <summary>
    /// Divides a 64-bit tick count by 10000, so 150000 ticks become 15.0 milliseconds.
    /// </summary>
    internal static double TicksToMilliseconds(long* t)
    {
        double a = *(long*)t / unchecked((double)10000);
        return a;
    }

    /// <summary>
    /// Multiplies in 32 bits, so only inputs up to 214748 fit before the product exceeds
    /// int.MaxValue.
    /// </summary>
    internal static int MillisecondsToTicks(int* t)
    {
        int a = *(int*)t * 10000;
        return a;
    }

    /// <summary>
    /// Every queue operation below takes the critical section at offset 4 before touching the list
    /// at offset 28 and leaves it afterwards. Access from several threads is serialised this way.
    /// </summary>
    internal static void ClearSamples(DX11VideoRenderer.db* a)
    {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)a + 4));
        bjm((da*)((byte*)a + 28));
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)a + 4));
    }

    internal static int QueueSample(DX11VideoRenderer.db* a, IMFSample* p)
    {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)a + 4));
        int b;
        int i = bjk((da*)((byte*)a + 28), p);
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)a + 4));
        b = i;
        return b;
    }

    internal static int DequeueSample(DX11VideoRenderer.db* a, IMFSample** pp)
    {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)a + 4));
        int b = 0;
        // When bjh reports true, the output pointer is set to null and 1 is returned. The dequeue
        // call is skipped entirely in that case.
        if (bjh((da*)((byte*)a + 28)))
        {
            *(int*)pp = 0;
            b = 1;
        }
        else
        {
            b = bjj((da*)((byte*)a + 28), pp);
        }
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)a + 4));
        int i = b;
        return i;
    }

    /// <summary>
    /// Same lock pattern as QueueSample, but the sample is handed to bjl instead of bjk, and that
    /// call's result is returned.
    /// </summary>
    internal static int PutBackSample(DX11VideoRenderer.db* a, IMFSample* p)
    {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)a + 4));
        int b;
        int i = bjl((da*)((byte*)a + 28), p);
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)a + 4));
        b = i;
        return b;
    }
}
