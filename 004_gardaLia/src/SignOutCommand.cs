/*
 * A command that is enabled only while CoreServicesModel reports a login and that awaits
 * NavigationPresenter.SignOut when executed.
 */
namespace gardaLia
{
    public class SignOutCommand : BaseCommand
    {

    	public override bool CanExecute(object parameter)
        {
            return CoreServicesModel.LoggedIn;
    	}

        public async override void Execute(object parameter)
        {
            await NavigationPresenter.SignOut();
        }
    }
}
