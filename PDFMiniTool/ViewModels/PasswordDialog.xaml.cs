/*
 * Modal password prompt: set Prompt, show the window, then read DialogResult to tell OK from
 * Cancel, since both buttons copy the typed Password.
 */
using System.Windows;

namespace PDFMiniTool.ViewModels
{
    /// <summary>
    /// Interaction logic for PasswordDialog.xaml
    /// </summary>
    public partial class PasswordDialog
    {
        public PasswordDialog()
        {
            // Stays empty if the window closes without either button.
            Password = "";
            InitializeComponent();
        }

        public string Prompt { get; set; }
        public string Password { get; set; }

        private void ButtonOK_OnClick(object sender, RoutedEventArgs e)
        {
            Password = boxPassword.Password;
            DialogResult = true;
        }

        private void ButtonCancel_OnClick(object sender, RoutedEventArgs e)
        {
            Password = boxPassword.Password;
            DialogResult = false;
        }

        private void PasswordWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Prompt is read once here, at load.
            labelPrompt.Content = Prompt;
        }
    }
}
