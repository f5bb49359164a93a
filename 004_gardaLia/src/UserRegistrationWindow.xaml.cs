using System.Windows;

namespace gardaLia
{
    /// <summary>
    /// The registration form of UserRegistrationPresenter (DataContext: UserRegistrationWindowVM).
    /// </summary>
    public partial class UserRegistrationWindow : Window
    {
        public UserRegistrationWindow()
        {
            InitializeComponent();
        }
    }
}
