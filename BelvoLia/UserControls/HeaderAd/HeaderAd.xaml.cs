/*
 * Header banner control; a left mouse press anywhere in its layout root passes a fixed vendor web
 * address to Process.Start.
 */
namespace BelvoLia.UserControls.HeaderAd
{
	/// <summary>
	/// Interaction logic for HeaderAd.xaml
	/// </summary>
	public partial class HeaderAd
	{
		public HeaderAd()
		{
			InitializeComponent();
		}

		private void layoutRoot_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			System.Diagnostics.Process.Start("http://www.vendor.example");
		}
	}
}
