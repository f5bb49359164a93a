/*
 * Login dialog that shows one button per ring group account and reports which one was clicked
 * through SelectedAccount and a true DialogResult. GenerateButtons rebuilds the button list, so
 * UpdateAccounts can replace the accounts while the dialog is open.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using gardaLia.Engine;
using gardaLia.Views;
using gardaLia.Views.Enumerations;
using gardaLia.Views.UserControls;

namespace gardaLia
{
    public partial class SelectLoginAccountDialog : Window
    {
        public RingGroupInfo SelectedAccount { get; set; }

        public SelectLoginAccountDialog(List<RingGroupInfo> accounts)
        {
            InitializeComponent();
            GenerateButtons(accounts);
        }

        public void UpdateAccounts(List<RingGroupInfo> accounts)
        {
            GenerateButtons(accounts);
        }

        private void GenerateButtons(List<RingGroupInfo> accounts)
        {
            // Clearing first makes each call replace the buttons rather than append; an empty list
            // leaves no buttons at all.
            _stackPanelButtons.Children.Clear();

            foreach (var account in accounts)
            {
                var button = new Button
                {
                    Style = (Style)FindResource("LoginButtonStyle"),
                    Margin = new Thickness(4),
                    Tag = account,
                    Content = new ButtonContentUC
                    {
                        IconType = IconTypes.Account,
                        Text = account.Description
                    }
                };
                button.Click += button_Click;
                _stackPanelButtons.Children.Add(button);
            }
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's Tag carries its account, so no index lookup is needed; setting
            // DialogResult requires the window to have been opened with ShowDialog.
            SelectedAccount = ((Button)sender).Tag as RingGroupInfo;
            DialogResult = true;
            Close();
        }
    }
}
