/*
 * Modal window that asks for a password twice and closes with DialogResult true only when both
 * boxes match. On a mismatch, a message box asks the user; No closes the dialog with false.
 */
using System.Windows;
using System.Windows.Controls;


namespace PDFMiniTool.ViewModels {
/// <summary>
/// PasswordConfirmedDialog.xaml 的交互逻辑
/// </summary>
public partial class PasswordConfirmedDialog : Window {
  public PasswordConfirmedDialog() {
    InitializeComponent();
  }

  public string Prompt { get; set; }
  public string Password { get; set; }

  private void ButtonOK_OnClick(object sender, RoutedEventArgs e) {
    this.Password = this.boxPassword.Password;
    if (this.Password != this.boxConfirmedPassword.Password) {
      if (MessageBox.Show(PDFMiniTool.Resources.Resources.PasswordBoxInvalid, PDFMiniTool.Resources.Resources.String_AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) {
        this.DialogResult = false;
        return;
      }
      // Answering Yes leaves DialogResult unset, so the window stays open for re-entry.
      return;
    }
    this.DialogResult = true;
  }

  private void ButtonCancel_OnClick(object sender, RoutedEventArgs e) {
    // Password is filled even on cancel, so callers must check DialogResult first.
    this.Password = this.boxPassword.Password;
    this.DialogResult = false;
  }

  private void PasswordWindow_OnLoaded(object sender, RoutedEventArgs e) {
    // Prompt is copied only at load, so it must be set before the window is shown.
    this.labelPrompt.Content = this.Prompt;
  }
}
}
