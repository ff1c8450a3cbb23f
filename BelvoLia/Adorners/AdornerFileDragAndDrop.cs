using System.Windows;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BelvoLia.Adorners
{
	/// <summary>
	/// Draws the icon of a dragged file at the cursor over the adorned element.
	/// </summary>
	public class AdornerFileDragAndDrop : Adorner
	{
		private readonly ImageSource _icon;
		private Point _pt;

		public AdornerFileDragAndDrop(UIElement adornedElement, Point pt, System.Drawing.Icon icon)
			: base(adornedElement)
		{
			_pt = pt;
			_icon = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
			// The drop has to reach the adorned element, not the adorner.
			IsHitTestVisible = false;
		}

		/// <summary>
		/// Setting the position redraws the icon there.
		/// </summary>
		public Point Pt
		{
			get { return _pt; }
			set
			{
				_pt = value;
				InvalidateVisual();
			}
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			drawingContext.DrawImage(_icon, new Rect(_pt, new Size(_icon.Width, _icon.Height)));
		}
	}
}
