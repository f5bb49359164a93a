using System.Windows.Controls;

namespace gardaLia
{
    /// <summary>
    /// The SignMail settings page: the greeting and the SignMail info subcategories.
    /// </summary>
    public partial class SignMailSettingsPanel : UserControl
    {
        public SignMailSettingsPanel()
        {
            InitializeComponent();
        }
    }
}
