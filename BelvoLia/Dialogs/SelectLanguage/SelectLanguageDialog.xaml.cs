/*
 * Shows a language choice backed by the SelectLanguageDialogModel stored in its resources under
 * "Model". The constructor preselects the current language by name, and the caller reads
 * SelectedLanguage after OK.
 */
using System.Globalization;

namespace BelvoLia.Dialogs.SelectLanguage
{
	/// <summary>
	/// Interaction logic for SelectLanguageDialog.xaml
	/// </summary>
	public partial class SelectLanguageDialog
	{
		public CultureInfo SelectedLanguage
		{
			get
			{
				var model = Resources["Model"] as SelectLanguageDialogModel;
				// Null when the resource is not that model or when no language matched.
				return model == null ? null : model.SelectedLanguage;
			}
		}

		public SelectLanguageDialog(string currentLanguage)
		{
			InitializeComponent();

			var model = Resources["Model"] as SelectLanguageDialogModel;
			if (model != null)
				model.SetSelectedLanguage(currentLanguage);
		}

		private void ButtonOK_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
