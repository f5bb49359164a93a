/*
 * Holds one agreement's type, public id, text and status, starting at NeedsAcceptance.
 */
namespace gardaLia.Engine
{
	public class AgreementInfo
	{
		public string AgreementType;
		public string AgreementPublicId;
		public string AgreementContent;
		public AgreementStatus Status = AgreementStatus.NeedsAcceptance;
	}
}
