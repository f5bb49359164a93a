using Common.ViewModels;

namespace gardaLia.ViewModels
{
    /// <summary>
    /// What the whole program shares: the signed-in user.
    /// </summary>
    public class AppVM : ViewModelBase
    {
        public AppVM()
        {
            User = new UserVM();
        }

        public UserVM User { get; private set; }
    }
}
