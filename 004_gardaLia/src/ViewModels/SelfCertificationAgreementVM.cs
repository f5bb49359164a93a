namespace gardaLia.ViewModels
{
	/// <summary>
	/// The self-certification the engine asks for before it dials: accepting lets the dial go on,
	/// rejecting or dismissing ends the call (NavigationPresenter wires the events).
	/// </summary>
	public class SelfCertificationAgreementVM : AgreementVM
	{
	}
}
