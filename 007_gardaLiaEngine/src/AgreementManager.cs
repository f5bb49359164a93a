using System.Collections.Generic;
namespace gardaLia.Engine
{
	/// <summary>
	/// Bridged event delegate
	/// </summary>
	public delegate void AgreementStatusSetEvent([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool result);
	/// <summary>
	/// Receives the agreements as one list.
	/// </summary>
	public delegate void AgreementStatusEvent(List<AgreementInfo> agreementInfoList);
	/// <summary>
	/// Bridged event delegate
	/// </summary>
	public delegate void AgreementEvent(string agreementPublicId, string agreementText);
}
