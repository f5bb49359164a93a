/*
 * Debug window for QA that shows and saves the uiAutoAnswer property through two radio buttons,
 * and asks the core model to generate a typed number of call history items. Window_Loaded checks
 * one radio button from the stored value, and Save writes the choice back before closing, so Save
 * relies on Loaded having checked one of the two.
 */
using System.Windows;
using gardaLia.Engine;
using System.Windows.Forms;
using PropertyManager = gardaLia.Engine.PropertyManager;
using gardaLia.Views;
using gardaLia.Views.Localization;

namespace gardaLia
{
    public partial class DebugQASettings : Window
    {
        public DebugQASettings()
        {
            InitializeComponent();
            MaxHeight = SystemInformation.WorkingArea.Height + 4;
            MaxWidth = SystemInformation.VirtualScreen.Width + 4;
        }

        private void _buttonSave_Click(object sender, RoutedEventArgs e)
        {
            if (_radioButtonAnswer.IsChecked.Value)
            {
                PropertyManager.SetPropertyValue("uiAutoAnswer", 1); // answer
            }
            else if (_radioButtonManual.IsChecked.Value)
            {
                PropertyManager.SetPropertyValue("uiAutoAnswer", 0); // manual
            }

            this.Close();
        }

        private void _buttonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Any nonzero stored value counts as auto answer; 0 is passed as the fallback, so
            // manual is the result when nothing else is read.
            bool autoAnswer = PropertyManager.GetPropertyInt("uiAutoAnswer", 0) != 0;
            _radioButtonAnswer.IsChecked = autoAnswer;
            _radioButtonManual.IsChecked = !autoAnswer;
        }

        private async void _buttonGenerateCallHistoryItems_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // int.Parse throws on empty, non-numeric or out-of-range text, which lands in the
                // catch below; the bare catch also takes any exception thrown by the generation
                // call itself.
                CoreServicesModel.GenerateCallListItems(int.Parse(_textBoxCallHistoryCount.Text));
            }
            catch
            {
                var caption = Localize.GetString(LocalizationNames.InvalidApplicationInput);
                await MessageBoxEx.Show(Localize.GetString(LocalizationNames.DebugQASettings_MessageBox_Message), caption);
            }
        }
    }
}
