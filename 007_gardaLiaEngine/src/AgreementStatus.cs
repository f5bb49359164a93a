namespace gardaLia.Engine
{
/// <summary>
/// Defines an enum with the Agreement Status codes.
/// </summary>
public enum AgreementStatus {
/// <summary>
/// Values 0 to 4 in the order of the acceptance steps.
/// </summary>
NeedsAcceptance           = 0,
Accepting                 = 1,
Accepted                  = 2,
Rejecting                 = 3,
Rejected                  = 4,
Pending = Accepting,
Received = NeedsAcceptance,
RejectionPending = Rejecting,
}
#pragma warning restore 1591
}
