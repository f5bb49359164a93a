/*
 * Holds small unsafe helpers that read, write, move and reset fields of native objects at fixed
 * byte offsets, storing pointers as 32-bit integers. Two-word pairs follow a common pattern: move
 * helpers copy both words into the target and zero the source, and release helpers pass the second
 * word to bbx only when it is non-zero. Several types share a word at offset 36 with one helper
 * each to set it, read it, test it for zero or for self-reference, and clear it. Other helpers
 * measure zero-terminated sbyte buffers before passing pointer and length on, walk arrays in fixed
 * strides, or delete 8- or 12-byte objects on request.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


internal partial class Module1
{
	/// <summary>
	/// Builds c from rhs. The flag byte at offset 0 is cleared first. Only when rhs's flag is
	/// non-zero is the offset-4 payload handed to asp together with rhs's payload, and the flag
	/// then set to 1. An empty source therefore gives an empty result whose payload is never
	/// touched.
	/// </summary>
	[SpecialName]
	internal static unsafe boost.optional_detail.ku* bpe(boost.optional_detail.ku* c, boost.optional_detail.ku* rhs)
	{
		*(sbyte*)c = 0;
		if (*(byte*)rhs != 0)
		{
			asp((std.cp*)((nint)c + 4), (std.cp*)((nint)rhs + 4));
			*(sbyte*)c = 1;
		}
		return c;
	}

	/// <summary>
	/// Returns the byte size of _Count elements of 28 bytes each, calling atm first when the count
	/// is over 153391689. That limit is the largest count whose product fits in a uint: 153391689 ×
	/// 28 = 4294967292, while 153391690 × 28 would exceed 4294967295.
	/// </summary>
	internal static unsafe uint byo(uint _Count)
	{
		if (_Count > 153391689)
		{
			atm();
		}
		return (uint)(long)_Count * 28u;
	}

	/// <summary>
	/// Returns the payload address at offset 4, the same slot that bpe and dsy fill.
	/// </summary>
	internal static unsafe std.cp* dsz(boost.optional_detail.ku* c)
	{
		return (std.cp*)((nint)c + 4);
	}

	/// <summary>
	/// The payload is written through asp before the flag is set to 1, so the flag only reports a
	/// value once the payload slot has been handed to asp.
	/// </summary>
	internal static unsafe void dsy(boost.optional_detail.ku* c, std.cp* val)
	{
		asp((std.cp*)((nint)c + 4), val);
		*(sbyte*)c = 1;
	}

	/// <summary>
	/// For kt the payload sits at offset 0, so this, dsw and dsv only reinterpret the pointer,
	/// unlike the offset-4 layout of ku.
	/// </summary>
	internal static unsafe std.cp* dta(boost.optional_detail.kt* c)
	{
		return (std.cp*)c;
	}

	internal static unsafe std.cp* dsw(boost.optional_detail.kt* c)
	{
		return (std.cp*)c;
	}

	internal static unsafe void* dsv(boost.optional_detail.kt* c)
	{
		return (void*)c;
	}

	/// <summary>
	/// Placement form: no memory is allocated, and the size and tag arguments are ignored, so the
	/// object is built at _Where.
	/// </summary>
	internal static unsafe void* @new(uint __unnamed000, void* _Where, ay.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	/// <summary>
	/// Moves the two-word pair out of _Right. If _Right held (A, B), c ends with (A, B) and _Right
	/// with (0, 0), so only c still refers to them and a later release of _Right finds zero and
	/// does nothing. Returns c.
	/// </summary>
	internal static unsafe std.cu* byp(std.cu* c, std.cu* _Right)
	{
		*(int*)c = *(int*)_Right;
		*(int*)((nint)c + 4) = *(int*)((nint)_Right + 4);
		*(int*)_Right = 0;
		*(int*)((nint)_Right + 4) = 0;
		return c;
	}

	/// <summary>
	/// Sets both words to zero, which is the empty state the release helpers skip.
	/// </summary>
	internal static unsafe std.nl* byq(std.nl* c)
	{
		*(int*)c = 0;
		*(int*)((nint)c + 4) = 0;
		return c;
	}

	internal static unsafe std.cu* byr(std.cu* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Same move as byp for nl, with no return value.
	/// </summary>
	internal static unsafe void bys(std.nl* c, std.nl* _Right)
	{
		*(int*)c = *(int*)_Right;
		*(int*)((nint)c + 4) = *(int*)((nint)_Right + 4);
		*(int*)_Right = 0;
		*(int*)((nint)_Right + 4) = 0;
	}

	internal static unsafe void* @new(uint __unnamed000, void* _Where, ab.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	/// <summary>
	/// Reads the first word as the item pointer; byu does the same for cu.
	/// </summary>
	internal static unsafe CstiMessageListItem* byt(std.nl* c)
	{
		return *(CstiMessageListItem**)c;
	}

	internal static unsafe CstiMessageListItem* byu(std.cu* c)
	{
		return *(CstiMessageListItem**)c;
	}

	/// <summary>
	/// Only the second word is released, and only when it is non-zero, so an empty or moved-from
	/// pair is skipped. The first word is left as it is.
	/// </summary>
	internal static unsafe void byv(std.nl* c)
	{
		uint ptr = (uint)(*(int*)((nint)c + 4));
		if (ptr != 0)
		{
			bbx(ptr);
		}
	}

	internal static unsafe void byw(std.cu* c)
	{
		uint ptr = (uint)(*(int*)((nint)c + 4));
		if (ptr != 0)
		{
			bbx(ptr);
		}
	}

	/// <summary>
	/// Reads the 32-bit word at offset 36; byy reads the neighbouring word at 32.
	/// </summary>
	internal static unsafe uint byx(CstiMessageList* c)
	{
		return (uint)(*(int*)((nint)c + 36));
	}

	internal static unsafe uint byy(CstiMessageList* c)
	{
		return (uint)(*(int*)((nint)c + 32));
	}

	internal static unsafe void byz(std.no* c)
	{
		bzg((std.nr*)c);
	}

	internal static unsafe void bza(std.nm* c)
	{
		bzf((std.nq*)c);
	}

	internal static unsafe void bzb(std.nq* c)
	{
		bzf(c);
	}

	internal static unsafe void bzc(std.nr* c)
	{
		bzg(c);
	}

	/// <summary>
	/// Stores the pointer at offset 36, the slot that the next four helpers read, test and clear.
	/// </summary>
	internal static unsafe void bzl(std.nq* c, std.ns* _Ptr)
	{
		*(int*)((nint)c + 36) = (int)_Ptr;
	}

	internal static unsafe std.ns* bzm(std.nq* c)
	{
		return *(std.ns**)((nint)c + 36);
	}

	/// <summary>
	/// True only when the word at offset 36 holds c's own address, meaning the stored pointer
	/// refers back into the object itself. This case is distinct from the null case tested next.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool bzn(std.nq* c)
	{
		return (byte)((*(int*)((nint)c + 36) == (nint)c) ? 1u : 0u) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool bzo(std.nq* c)
	{
		return (*(int*)((nint)c + 36) == 0) ? true : false;
	}

	/// <summary>
	/// Clears the offset-36 slot without passing its old value anywhere, so whatever it pointed to
	/// is not released here.
	/// </summary>
	internal static unsafe std.nq* bzp(std.nq* c)
	{
		*(int*)((nint)c + 36) = 0;
		return c;
	}

	/// <summary>
	/// Same offset-36 set, read, self-test, null-test and clear group as above, for nr.
	/// </summary>
	internal static unsafe void bzq(std.nr* c, std.nt* _Ptr)
	{
		*(int*)((nint)c + 36) = (int)_Ptr;
	}

	internal static unsafe std.nt* bzr(std.nr* c)
	{
		return *(std.nt**)((nint)c + 36);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool bzs(std.nr* c)
	{
		return (byte)((*(int*)((nint)c + 36) == (nint)c) ? 1u : 0u) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool bzt(std.nr* c)
	{
		return (*(int*)((nint)c + 36) == 0) ? true : false;
	}

	internal static unsafe std.nr* bzu(std.nr* c)
	{
		*(int*)((nint)c + 36) = 0;
		return c;
	}

	/// <summary>
	/// Frees the 8-byte object only when _Dealloc is true. Otherwise it does nothing.
	/// </summary>
	internal static unsafe void bzz(std.nv* c, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
	{
		if (_Dealloc)
		{
			delete(c, 8u);
		}
	}

	/// <summary>
	/// Returns the address of the second word, at offset 4.
	/// </summary>
	internal static unsafe void* caa(std.nv* c)
	{
		return (void*)((nint)c + 4);
	}

	/// <summary>
	/// Same as bzz, for nu.
	/// </summary>
	internal static unsafe void caf(std.nu* c, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
	{
		if (_Dealloc)
		{
			delete(c, 8u);
		}
	}

	internal static unsafe void* cag(std.nu* c)
	{
		return (void*)((nint)c + 4);
	}

	internal static unsafe std.nt* cal(std.nt* c)
	{
		return c;
	}

	internal static unsafe std.ns* cam(std.ns* c)
	{
		return c;
	}

	internal static unsafe int* cao(int* _Arg)
	{
		return _Arg;
	}

	internal static unsafe long* cat(long* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void cba(vpe.Serialization.ISerializable* c)
	{
	}

	/// <summary>
	/// Reinterprets the request and forwards it to cwl.
	/// </summary>
	internal static unsafe void cbd(CstiMessageRequest* c)
	{
		cwl((CstiVPServiceRequest*)c);
	}

	/// <summary>
	/// Compares only the first words, for inequality. cbo is the equality form.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool cbg(std.ny* c, std.ny* _Right)
	{
		return (byte)((*(int*)c != *(int*)_Right) ? 1u : 0u) != 0;
	}

	internal static unsafe CstiMessageResponse.CstiMessageDownloadURLItem* cbi(std.nz* c)
	{
		return *(CstiMessageResponse.CstiMessageDownloadURLItem**)c;
	}

	/// <summary>
	/// Copies the second word of c into _Result and returns _Result, so the caller gets the output
	/// slot back. cbk does the same with the first word.
	/// </summary>
	internal static unsafe std.nz* cbj(std.oa* c, std.nz* _Result)
	{
		*(int*)_Result = *(int*)((nint)c + 4);
		return _Result;
	}

	internal static unsafe std.nz* cbk(std.oa* c, std.nz* _Result)
	{
		*(int*)_Result = *(int*)c;
		return _Result;
	}

	internal static unsafe void cbl(std.ob* c)
	{
		cbs(c);
	}

	/// <summary>
	/// Stores A_0 as the first word. The container argument is ignored.
	/// </summary>
	internal static unsafe std.nz* cbm(std.nz* c, CstiMessageResponse.CstiMessageDownloadURLItem* A_0, std._Container_base0* A_1)
	{
		*(int*)c = (int)A_0;
		return c;
	}

	internal static unsafe std.oc* cbn(std.oc* _Val)
	{
		return _Val;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool cbo(std.ny* c, std.ny* _Right)
	{
		return (byte)((*(int*)c == *(int*)_Right) ? 1u : 0u) != 0;
	}

	/// <summary>
	/// Advances the stored pointer by one 112-byte element, for example from 0x1000 to 0x1070.
	/// </summary>
	internal static unsafe std.ny* cbp(std.ny* c)
	{
		*(int*)c = *(int*)c + 112;
		return c;
	}

	internal static unsafe CstiMessageResponse.CstiMessageDownloadURLItem* cbq(std.ny* c)
	{
		return *(CstiMessageResponse.CstiMessageDownloadURLItem**)c;
	}

	internal static unsafe std.ny* cbr(std.ny* c, CstiMessageResponse.CstiMessageDownloadURLItem* _Parg, std._Container_base0* _Pvector)
	{
		*(int*)c = (int)_Parg;
		return c;
	}

	/// <summary>
	/// Walks [_First, _Last) in 8-byte elements and passes each element's second word to bbx when
	/// it is non-zero. p starts at _First + 4 and stops when p − 4 reaches _Last. For example,
	/// _First = 0x100 and _Last = 0x110 visit 0x104 and 0x10C. An empty range is skipped, and the
	/// distance must be a multiple of 8 for the loop to end.
	/// </summary>
	internal static unsafe void cbt(std.od* _First, std.od* _Last, std.oe* _Al)
	{
		if ((nint)_First != (nint)_Last)
		{
			std.od* p = (std.od*)((nint)_First + 4);
			do
			{
				uint ptr = (uint)(*(int*)p);
				if (ptr != 0)
				{
					bbx(ptr);
				}
				p = (std.od*)((nint)p + 8);
			}
			while ((nint)p - 4 != (nint)_Last);
		}
	}

	internal static unsafe void cbu(std.ny* c, std.ny* _Right)
	{
	}

	internal static unsafe std.oe* cbv(std.ob* c)
	{
		return (std.oe*)c;
	}

	internal static unsafe std.od* cbx(std.od* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Releases one element's second word. The first argument is not used.
	/// </summary>
	internal static unsafe void cby(std.oe* __unnamed000, std.od* _Ptr)
	{
		uint ptr = (uint)(*(int*)((nint)_Ptr + 4));
		if (ptr != 0)
		{
			bbx(ptr);
		}
	}

	internal static unsafe std.oe* cbz(std.og* c)
	{
		return (std.oe*)c;
	}

	/// <summary>
	/// Always releases the second word when it is non-zero, then deletes the 8-byte object only
	/// when bit 0 of A_0 is set. c is returned either way.
	/// </summary>
	internal static unsafe void* cca(std.od* c, uint A_0)
	{
		uint ptr = (uint)(*(int*)((nint)c + 4));
		if (ptr != 0)
		{
			bbx(ptr);
		}
		if ((A_0 & 1) != 0)
		{
			delete(c, 8u);
		}
		return c;
	}

	internal static unsafe void ccb(std.od* c)
	{
		uint ptr = (uint)(*(int*)((nint)c + 4));
		if (ptr != 0)
		{
			bbx(ptr);
		}
	}

	internal static unsafe void ccc(std.oh* c)
	{
		uint ptr = (uint)(*(int*)((nint)c + 4));
		if (ptr != 0)
		{
			bbx(ptr);
		}
	}

	internal static unsafe void ccd(std._Iterator_base0* c, void* A_0)
	{
	}

	/// <summary>
	/// True when the word at offset 16 is zero. ccv returns that same word, and cew and cgy pass it
	/// on as maxLength.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool cce(std.cp* c)
	{
		return (*(int*)((nint)c + 16) == 0) ? true : false;
	}

	/// <summary>
	/// Reads the enum stored at offset 188.
	/// </summary>
	internal static unsafe CstiMessageResponse.EResponse ccf(CstiMessageResponse* c)
	{
		return (CstiMessageResponse.EResponse)(*(int*)((nint)c + 188));
	}

	internal static unsafe uint cch(CstiVPServiceResponse* c)
	{
		return (uint)(*(int*)((nint)c + 12));
	}

	/// <summary>
	/// Writes the flag at offset 4, which ccr reads back. ccj and cct pair the same way at offset
	/// 8.
	/// </summary>
	internal static unsafe void cci(CstiMessageInfo* c, EstiBool bViewed)
	{
		*(int*)((nint)c + 4) = (int)bViewed;
	}

	internal static unsafe void ccj(CstiMessageInfo* c, uint un32PausePoint)
	{
		*(int*)((nint)c + 8) = (int)un32PausePoint;
	}

	/// <summary>
	/// Hands the address of the offset-16 field and pItemId to daz.
	/// </summary>
	internal static unsafe void cck(CstiMessageInfo* c, CstiItemId* pItemId)
	{
		daz((CstiItemId*)((nint)c + 16), pItemId);
	}

	/// <summary>
	/// Passes the field at offset 64 to ask. The next helpers do the same for offsets 32 and 88,
	/// and ccu for 144.
	/// </summary>
	internal static unsafe sbyte* ccm(CstiMessageInfo* c)
	{
		return ask((std.fq*)((nint)c + 64));
	}

	internal static unsafe sbyte* ccn(CstiMessageInfo* c)
	{
		return ask((std.fq*)((nint)c + 32));
	}

	internal static unsafe sbyte* cco(CstiMessageInfo* c)
	{
		return ask((std.fq*)((nint)c + 88));
	}

	internal static unsafe uint ccp(CstiMessageInfo* c)
	{
		return (uint)(*(int*)((nint)c + 12));
	}

	/// <summary>
	/// Reads a 64-bit value at offset 56, unlike the 32-bit reads around it.
	/// </summary>
	internal static unsafe long ccq(CstiMessageInfo* c)
	{
		return *(long*)((nint)c + 56);
	}

	internal static unsafe EstiBool ccr(CstiMessageInfo* c)
	{
		return (EstiBool)(*(int*)((nint)c + 4));
	}

	/// <summary>
	/// Reads the message type at offset 112.
	/// </summary>
	internal static unsafe EstiMessageType ccs(CstiMessageInfo* c)
	{
		return (EstiMessageType)(*(int*)((nint)c + 112));
	}

	internal static unsafe uint cct(CstiMessageInfo* c)
	{
		return (uint)(*(int*)((nint)c + 8));
	}

	internal static unsafe sbyte* ccu(CstiMessageInfo* c)
	{
		return ask((std.fq*)((nint)c + 144));
	}

	/// <summary>
	/// Counts bytes up to the terminating zero and passes that count to the three-argument bfq. For
	/// example, a three-byte buffer gives 3. An empty buffer gives 0 because the loop is skipped,
	/// and the terminator is never counted.
	/// </summary>
	internal static unsafe std.cp* bfq(std.cp* c, sbyte* _Ptr)
	{
		sbyte* p = _Ptr;
		if (*_Ptr != 0)
		{
			do
			{
				p = (sbyte*)((nint)p + 1);
			}
			while (*p != 0);
		}
		int sizeInBytes = (int)((nint)p - (nint)_Ptr);
		return bfq(c, _Ptr, (uint)sizeInBytes);
	}

	/// <summary>
	/// Same length scan as bfq, forwarding to the same three-argument overload.
	/// </summary>
	internal static unsafe std.cp* bfr(std.cp* c, sbyte* _Ptr)
	{
		sbyte* p = _Ptr;
		if (*_Ptr != 0)
		{
			do
			{
				p = (sbyte*)((nint)p + 1);
			}
			while (*p != 0);
		}
		int sizeInBytes = (int)((nint)p - (nint)_Ptr);
		return bfq(c, _Ptr, (uint)sizeInBytes);
	}

	internal static unsafe uint ccv(std.cp* c)
	{
		return (uint)(*(int*)((nint)c + 16));
	}

	/// <summary>
	/// Passes the field at offset 92 to bfr. ccx, ccy and ccz use offsets 68, 44 and 20, which are
	/// 24 bytes apart.
	/// </summary>
	internal static unsafe void ccw(WillowPM.XMLManager* c, std.cp* filename)
	{
		bfr((std.cp*)((nint)c + 92), filename);
	}

	internal static unsafe void ccx(WillowPM.XMLManager* c, std.cp* filename)
	{
		bfr((std.cp*)((nint)c + 68), filename);
	}

	internal static unsafe void ccy(WillowPM.XMLManager* c, std.cp* filename)
	{
		bfr((std.cp*)((nint)c + 44), filename);
	}

	internal static unsafe void ccz(WillowPM.XMLManager* c, std.cp* filename)
	{
		bfr((std.cp*)((nint)c + 20), filename);
	}

	/// <summary>
	/// Hands the field at offset 4 to cev. cdp does the same for CstiList.
	/// </summary>
	internal static unsafe void cdn(CstiContactList* c)
	{
		cev((std.pl*)((nint)c + 4));
	}

	internal static unsafe void cdp(CstiList* c)
	{
		cev((std.pl*)((nint)c + 4));
	}

	/// <summary>
	/// Zeroes both words. cdr does the same for pk, and cds zeroes just one word.
	/// </summary>
	internal static unsafe std.pj* cdq(std.pj* c)
	{
		*(int*)c = 0;
		*(int*)((nint)c + 4) = 0;
		return c;
	}

	internal static unsafe std.pk* cdr(std.pk* c)
	{
		*(int*)c = 0;
		*(int*)((nint)c + 4) = 0;
		return c;
	}

	internal static unsafe std.pl* cds(std.pl* c)
	{
		*(int*)c = 0;
		return c;
	}

	internal static unsafe vpe.pm* cdt(std.cw* c)
	{
		return *(vpe.pm**)c;
	}

	internal static unsafe vpe.pn* cdu(std.cx* c)
	{
		return *(vpe.pn**)c;
	}

	internal static unsafe vpe.po* cdv(std.cy* c)
	{
		return *(vpe.po**)c;
	}

	internal static unsafe vpe.pp* cdw(std.cz* c)
	{
		return *(vpe.pp**)c;
	}

	/// <summary>
	/// Delegates the comparison to cgy.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool cdx(std.cp* _Left, sbyte* _Right)
	{
		return cgy(_Left, _Right);
	}

	internal static unsafe ContactListItem* cdz(std.pq* c)
	{
		return *(ContactListItem**)c;
	}

	internal static unsafe CstiCallListItem* ceb(std.ct* c)
	{
		return *(CstiCallListItem**)c;
	}

	internal static unsafe CstiContactListItem* cec(std.cr* c)
	{
		return *(CstiContactListItem**)c;
	}

	internal static unsafe IstiContact* cee(std.pj* c)
	{
		return *(IstiContact**)c;
	}

	internal static unsafe void cef(std.pq* c)
	{
		uint ptr = (uint)(*(int*)((nint)c + 4));
		if (ptr != 0)
		{
			bbx(ptr);
		}
	}

	/// <summary>
	/// True when the first word is non-zero.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ceg(std.pj* c)
	{
		return ((uint)(*(int*)c) != 0) ? true : false;
	}

	internal static unsafe void ceh(std.pj* c)
	{
		uint ptr = (uint)(*(int*)((nint)c + 4));
		if (ptr != 0)
		{
			bbx(ptr);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool cei(std.pr* c, std.pr* _Right)
	{
		return (byte)((*(int*)c != *(int*)_Right) ? 1u : 0u) != 0;
	}

	internal static unsafe CstiCoreResponse.SAgreement* cek(std.pr* c)
	{
		return *(CstiCoreResponse.SAgreement**)c;
	}

	/// <summary>
	/// Reads the second word. cem reads the first.
	/// </summary>
	internal static unsafe SstiSettingItem* cel(std.ps* c)
	{
		return *(SstiSettingItem**)((nint)c + 4);
	}

	internal static unsafe SstiSettingItem* cem(std.ps* c)
	{
		return *(SstiSettingItem**)c;
	}

	internal static unsafe void cen(std.ps* c)
	{
		cgt(c);
	}

	internal static unsafe std.pu* ceo(std.pt* c, std.pu* _Result)
	{
		*(int*)_Result = *(int*)((nint)c + 4);
		return _Result;
	}

	internal static unsafe std.pu* cep(std.pt* c, std.pu* _Result)
	{
		*(int*)_Result = *(int*)c;
		return _Result;
	}

	internal static unsafe void ceq(std.pt* c)
	{
		cgu(c);
	}

	/// <summary>
	/// Zeroes all three words.
	/// </summary>
	internal static unsafe std.pt* cer(std.pt* c)
	{
		*(int*)c = 0;
		*(int*)((nint)c + 4) = 0;
		*(int*)((nint)c + 8) = 0;
		return c;
	}

	internal static unsafe CstiCoreResponse.SRingGroupInfo* ces(std.pv* c)
	{
		return *(CstiCoreResponse.SRingGroupInfo**)((nint)c + 4);
	}

	internal static unsafe CstiCoreResponse.SRingGroupInfo* cet(std.pv* c)
	{
		return *(CstiCoreResponse.SRingGroupInfo**)c;
	}

	/// <summary>
	/// Reads the first word and, when it is non-zero, passes it to ckj and then deletes 12 bytes at
	/// that address. The word itself is not cleared afterwards.
	/// </summary>
	internal static unsafe void cev(std.pl* c)
	{
		std.qm* ptr;
		uint ptr2 = (uint)(*(int*)c);
		if (ptr2 != 0)
		{
			ptr = (std.qm*)ptr2;
			ckj(ptr);
			delete(ptr, 12u);
		}
	}

	/// <summary>
	/// Measures _Ptr up to its zero terminator, then calls cfs with the result of ask on c, the
	/// offset-16 word as maxLength, _Ptr and the measured length. cfs's result is returned
	/// unchanged.
	/// </summary>
	internal static unsafe int cew(std.cp* c, sbyte* _Ptr)
	{
		sbyte* p = _Ptr;
		if (*_Ptr != 0)
		{
			do
			{
				p = (sbyte*)((nint)p + 1);
			}
			while (*p != 0);
		}
		uint maxLength;
		int sizeInBytes = (int)((nint)p - (nint)_Ptr);
		maxLength = (uint)(*(int*)((nint)c + 16));
		return cfs(ask((std.fq*)c), maxLength, _Ptr, (uint)sizeInBytes);
	}

	internal static unsafe std.pq* cex(std.pq* c)
	{
		*(int*)c = 0;
		*(int*)((nint)c + 4) = 0;
		return c;
	}

	internal static unsafe std.pw* cey(std.pw* c)
	{
		*(int*)c = 0;
		*(int*)((nint)c + 4) = 0;
		return c;
	}

	internal static unsafe void cez(std.ph* c)
	{
		chv((std.qg*)c);
	}

	internal static unsafe void cfa(std.pf* c)
	{
		chu((std.qf*)c);
	}

	internal static unsafe void cfb(std.pd* c)
	{
		cht((std.qe*)c);
	}

	internal static unsafe void cfc(std.pb* c)
	{
		chs((std.qd*)c);
	}

	internal static unsafe void cfd(std.oz* c)
	{
		chr((std.qc*)c);
	}

	internal static unsafe std.pu* cfe(std.pu* c, CstiCoreResponse.SAgreement* A_0, std._Container_base0* A_1)
	{
		*(int*)c = (int)A_0;
		return c;
	}

	internal static unsafe std.px* cff(std.px* c, std._Zero_then_variadic_args_t A_0)
	{
		*(int*)c = 0;
		return c;
	}

	internal static unsafe std.cr* cfg(std.cr* _Arg)
	{
		return _Arg;
	}

	internal static unsafe ContactListItem* cfi(ContactListItem* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Stores _Px as the first word and _Rx as the second, the layout that cdz reads and cef
	/// releases.
	/// </summary>
	internal static unsafe void cfj(std.pq* c, ContactListItem* _Px, std._Ref_count_base* _Rx)
	{
		*(int*)c = (int)_Px;
		*(int*)((nint)c + 4) = (int)_Rx;
	}

	internal static unsafe std.cr* cfl(std.cr* _Arg)
	{
		return _Arg;
	}

	internal static unsafe SstiSettingItem* cfn(SstiSettingItem* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe std.qa* cfo(std.qa* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Zeroes three words. The tag argument only selects this overload.
	/// </summary>
	internal static unsafe std.qb* cfp(std.qb* c, std._Zero_then_variadic_args_t A_0)
	{
		*(int*)c = 0;
		*(int*)((nint)c + 4) = 0;
		*(int*)((nint)c + 8) = 0;
		return c;
	}

	internal static unsafe CstiCoreResponse.SRingGroupInfo* cfq(CstiCoreResponse.SRingGroupInfo* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe void cft(std.qc* c)
	{
		chr((std.qc*)c);
	}

	internal static unsafe void cfu(std.qd* c)
	{
		chs((std.qd*)c);
	}

	internal static unsafe void cfv(std.qe* c)
	{
		cht((std.qe*)c);
	}

	internal static unsafe void cfw(std.qf* c)
	{
		chu((std.qf*)c);
	}

	internal static unsafe void cfx(std.qg* c)
	{
		chv((std.qg*)c);
	}

	/// <summary>
	/// Releases the second word only when it is non-zero. cgd does the same for pw.
	/// </summary>
	internal static unsafe void cgb(std.pk* c)
	{
		uint ptr = (uint)(*(int*)((nint)c + 4));
		if (ptr != 0)
		{
			bbx(ptr);
		}
	}

	internal static unsafe IstiContact* cgc(std.pk* c)
	{
		return *(IstiContact**)c;
	}

	internal static unsafe void cgd(std.pw* c)
	{
		uint ptr = (uint)(*(int*)((nint)c + 4));
		if (ptr != 0)
		{
			bbx(ptr);
		}
	}

	internal static unsafe ContactListItem* cge(std.pw* c)
	{
		return *(ContactListItem**)c;
	}

	/// <summary>
	/// Move overload: copies both words from _Right into c and zeroes _Right.
	/// </summary>
	internal static unsafe std.pq* cex(std.pq* c, std.pq* _Right)
	{
		*(int*)c = *(int*)_Right;
		*(int*)((nint)c + 4) = *(int*)((nint)_Right + 4);
		*(int*)_Right = 0;
		*(int*)((nint)_Right + 4) = 0;
		return c;
	}

	internal static unsafe vpe.pm* cgf(std.qh* c)
	{
		return *(vpe.pm**)c;
	}

	internal static unsafe vpe.pn* cgg(std.qi* c)
	{
		return *(vpe.pn**)c;
	}

	internal static unsafe vpe.po* cgh(std.qj* c)
	{
		return *(vpe.po**)c;
	}

	internal static unsafe vpe.pp* cgi(std.qk* c)
	{
		return *(vpe.pp**)c;
	}

	/// <summary>
	/// Zeroes both words. The void argument is ignored, as in the three helpers that follow.
	/// </summary>
	internal static unsafe std.cz* cgk(std.cz* c, void* A_0)
	{
		*(int*)c = 0;
		*(int*)((nint)c + 4) = 0;
		return c;
	}

	internal static unsafe std.cy* cgm(std.cy* c, void* A_0)
	{
		*(int*)c = 0;
		*(int*)((nint)c + 4) = 0;
		return c;
	}

	internal static unsafe std.cx* cgo(std.cx* c, void* A_0)
	{
		*(int*)c = 0;
		*(int*)((nint)c + 4) = 0;
		return c;
	}

	internal static unsafe std.cw* cgq(std.cw* c, void* A_0)
	{
		*(int*)c = 0;
		*(int*)((nint)c + 4) = 0;
		return c;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool cgr(std.pr* c, std.pr* _Right)
	{
		return (byte)((*(int*)c == *(int*)_Right) ? 1u : 0u) != 0;
	}

	/// <summary>
	/// Advances the stored pointer by one 72-byte element, for example from 0x2000 to 0x2048. chq
	/// walks with the same stride.
	/// </summary>
	internal static unsafe std.pr* cej(std.pr* c)
	{
		*(int*)c = *(int*)c + 72;
		return c;
	}

	internal static unsafe std.pr* cgs(std.pr* c, CstiCoreResponse.SAgreement* _Parg, std._Container_base0* _Pvector)
	{
		*(int*)c = (int)_Parg;
		return c;
	}

	/// <summary>
	/// Exchanges both words with _Other through chw.
	/// </summary>
	internal static unsafe void cgv(std.cr* c, std.cr* _Other)
	{
		chw((std.jk*)c, (std.jk*)_Other);
	}

	internal static unsafe std.ql* cgw(std.px* c)
	{
		return (std.ql*)c;
	}

	/// <summary>
	/// Same teardown as cev, but it takes the pointer directly and skips null.
	/// </summary>
	internal static unsafe void cgx(std.ql* c, std.qm* _Ptr)
	{
		if (_Ptr != null)
		{
			ckj(_Ptr);
			delete(_Ptr, 12u);
		}
	}

	/// <summary>
	/// Measures _Ptr like cew, then returns cod's result for the text, the offset-16 word, _Ptr and
	/// the length.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool cgy(std.cp* c, sbyte* _Ptr)
	{
		sbyte* p = _Ptr;
		if (*_Ptr != 0)
		{
			do
			{
				p = (sbyte*)((nint)p + 1);
			}
			while (*p != 0);
		}
		uint maxLength;
		int sizeInBytes = (int)((nint)p - (nint)_Ptr);
		maxLength = (uint)(*(int*)((nint)c + 16));
		return cod(ask((std.fq*)c), maxLength, _Ptr, (uint)sizeInBytes);
	}

	/// <summary>
	/// Always calls ckj, but deletes the 12-byte object only when bit 0 of A_0 is set.
	/// </summary>
	internal static unsafe void* cha(std.qm* c, uint A_0)
	{
		ckj(c);
		if ((A_0 & 1) != 0)
		{
			delete(c, 12u);
		}
		return c;
	}

	internal static unsafe void chb(ContactListItem* _Obj, std.cr* c)
	{
		dbl(_Obj, (std.cr*)c);
	}

	internal static unsafe void chc(ContactListItem* _Obj, std.cr* c)
	{
		dbl(_Obj, (std.cr*)c);
	}

	internal static unsafe std.pq* chj(std.pq* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Moves the pw pair and leaves _Right zeroed.
	/// </summary>
	internal static unsafe void chk(std.pw* c, std.pw* _Right)
	{
		*(int*)c = *(int*)_Right;
		*(int*)((nint)c + 4) = *(int*)((nint)_Right + 4);
		*(int*)_Right = 0;
		*(int*)((nint)_Right + 4) = 0;
	}

	/// <summary>
	/// Calls ckn on each 72-byte element from _First up to _Last. An empty range does nothing, and
	/// the distance must be a multiple of 72 for the loop to stop.
	/// </summary>
	internal static unsafe void chq(CstiCoreResponse.SAgreement* _First, CstiCoreResponse.SAgreement* _Last, std.qo* _Al)
	{
		if ((nint)_First != (nint)_Last)
		{
			do
			{
				ckn(_First);
				_First = (CstiCoreResponse.SAgreement*)((nint)_First + 72);
			}
			while ((nint)_First != (nint)_Last);
		}
	}

	/// <summary>
	/// Swaps both words between c and _Right. c's pair is saved before being overwritten, so
	/// neither is lost. For example, c = (A, B) and _Right = (C, D) end as c = (C, D) and _Right =
	/// (A, B).
	/// </summary>
	internal static unsafe void chw(std.jk* c, std.jk* _Right)
	{
		std._Ref_count_base* rx = *(std._Ref_count_base**)((nint)c + 4);
		CstiContactListItem* px = *(CstiContactListItem**)c;
		*(int*)c = *(int*)_Right;
		*(int*)_Right = (int)px;
		*(int*)((nint)c + 4) = *(int*)((nint)_Right + 4);
		*(int*)((nint)_Right + 4) = (int)rx;
	}

	internal static unsafe void chz(std.cz* c, std.cz* _Other)
	{
		ckf((std.qk*)c, (std.qk*)_Other);
	}

	internal static unsafe void cia(std.cy* c, std.cy* _Other)
	{
		ckd((std.qj*)c, (std.qj*)_Other);
	}

	internal static unsafe void cib(std.cx* c, std.cx* _Other)
	{
		ckb((std.qi*)c, (std.qi*)_Other);
	}

	internal static unsafe void cic(std.cw* c, std.cw* _Other)
	{
		cjz((std.qh*)c, (std.qh*)_Other);
	}

	internal static unsafe void cid(std.pr* c, std.pr* _Right)
	{
	}

	internal static unsafe std.qa* cie(std.qa* c)
	{
		*(int*)c = 0;
		*(int*)((nint)c + 4) = 0;
		*(int*)((nint)c + 8) = 0;
		return c;
	}

	internal static unsafe std.qn* cif(std.ps* c)
	{
		return (std.qn*)c;
	}

	internal static unsafe std.qo* cih(std.pt* c)
	{
		return (std.qo*)c;
	}

	internal static unsafe std.qo* cij(std.qo* c)
	{
		return c;
	}

	internal static unsafe void cik(std.qm* c)
	{
		ckj(c);
	}

	internal static unsafe SstiSettingItem* civ(SstiSettingItem* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe CstiCoreResponse.SAgreement* cix(CstiCoreResponse.SAgreement* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Passes _Ptr to ckn. The first argument is unused.
	/// </summary>
	internal static unsafe void ciy(std.qo* __unnamed000, CstiCoreResponse.SAgreement* _Ptr)
	{
		ckn(_Ptr);
	}

	/// <summary>
	/// Swaps the single pointers, saving the left one first.
	/// </summary>
	internal static unsafe void ciz(CstiContactListItem** _Left, CstiContactListItem** _Right)
	{
		CstiContactListItem* px = *(CstiContactListItem**)_Left;
		*(int*)_Left = (int)(*(CstiContactListItem**)_Right);
		*(int*)_Right = (int)px;
	}

	/// <summary>
	/// Same offset-36 helper group as for nq, repeated for qc, qd, qe and qf.
	/// </summary>
	internal static unsafe void cja(std.qc* c, std.qr* _Ptr)
	{
		*(int*)((nint)c + 36) = (int)_Ptr;
	}

	internal static unsafe std.qr* cjb(std.qc* c)
	{
		return *(std.qr**)((nint)c + 36);
	}

	/// <summary>
	/// True when the offset-36 word holds c's own address.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool cjc(std.qc* c)
	{
		return (byte)((*(int*)((nint)c + 36) == (nint)c) ? 1u : 0u) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool cjd(std.qc* c)
	{
		return (*(int*)((nint)c + 36) == 0) ? true : false;
	}

	internal static unsafe std.qc* cje(std.qc* c)
	{
		*(int*)((nint)c + 36) = 0;
		return c;
	}

	internal static unsafe void cjf(std.qd* c, std.qs* _Ptr)
	{
		*(int*)((nint)c + 36) = (int)_Ptr;
	}

	internal static unsafe std.qs* cjg(std.qd* c)
	{
		return *(std.qs**)((nint)c + 36);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool cjh(std.qd* c)
	{
		return (byte)((*(int*)((nint)c + 36) == (nint)c) ? 1u : 0u) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool cji(std.qd* c)
	{
		return (*(int*)((nint)c + 36) == 0) ? true : false;
	}

	/// <summary>
	/// Resets the offset-36 slot to zero without releasing its old target.
	/// </summary>
	internal static unsafe std.qd* cjj(std.qd* c)
	{
		*(int*)((nint)c + 36) = 0;
		return c;
	}

	internal static unsafe void cjk(std.qe* c, std.qt* _Ptr)
	{
		*(int*)((nint)c + 36) = (int)_Ptr;
	}

	internal static unsafe std.qt* cjl(std.qe* c)
	{
		return *(std.qt**)((nint)c + 36);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool cjm(std.qe* c)
	{
		return (byte)((*(int*)((nint)c + 36) == (nint)c) ? 1u : 0u) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool cjn(std.qe* c)
	{
		return (*(int*)((nint)c + 36) == 0) ? true : false;
	}

	internal static unsafe std.qe* cjo(std.qe* c)
	{
		*(int*)((nint)c + 36) = 0;
		return c;
	}

	internal static unsafe void cjp(std.qf* c, std.qu* _Ptr)
	{
		*(int*)((nint)c + 36) = (int)_Ptr;
	}

	internal static unsafe std.qu* cjq(std.qf* c)
	{
		return *(std.qu**)((nint)c + 36);
	}

	/// <summary>
	/// Self-reference test for qf, in the same form as the other types.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool cjr(std.qf* c)
	{
		return (byte)((*(int*)((nint)c + 36) == (nint)c) ? 1u : 0u) != 0;
	}
}
