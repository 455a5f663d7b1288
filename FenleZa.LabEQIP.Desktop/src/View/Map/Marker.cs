/*
 * Map marker that draws itself in OnRender: an optional title, then its shape's cached geometry
 * filled with its color and outlined in black. The tooltip is built lazily, with SetupToolTip
 * enabling a placeholder only when metadata exists. Each opening then creates a fresh view over
 * Metadata. The constructor resolves IGeometryCache from SimpleIoc, so that service must be
 * registered before any Marker is created.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.ViewModel.Menu;
using GalaSoft.MvvmLight.Ioc;
using System.Linq;

namespace FenleZa.LabEQIP.Desktop.View.Map
{
	public class Marker : UIElement
	{
	    private const double StrokeThickness = 1;
		private const double TitleFontSize = 14.0;

		private readonly Typeface _titleFont = new Typeface(new FontFamily("Segoe UI").ToString());

		private readonly IGeometryCache _geometryCache;

		private string _shape;
		private double _size;
		private Brush _color;
		private string _title;
		private bool _isTitleVisible;
        private Dictionary<string, string> _metadata;
	    private IEnumerable<MenuItemViewModel> _contextMenuMetadata;

	    /// <summary>
	    /// Tooltip show duration in milliseconds, that is two minutes.
	    /// </summary>
	    private int TOOLTIP_DURATION = 120000;

		public Marker()
		{
			_geometryCache = SimpleIoc.Default.GetInstance<IGeometryCache>();
		    ToolTipService.SetShowDuration(this, TOOLTIP_DURATION);
		    AddHandler(ToolTipService.ToolTipOpeningEvent, new RoutedEventHandler(ToolTipOpening));
		    AddHandler(ToolTipService.ToolTipClosingEvent, new RoutedEventHandler(ToolTipClosing));
		}

        public Marker(string shape, double size, Brush color, string title, bool isTitleVisible, Dictionary<string, string> metadata, IEnumerable<MenuItemViewModel> contextMenuMetadata): this()
		{
			_shape = shape;
			_size = size;
			_color = color;
			_title = title;
			_isTitleVisible = isTitleVisible;
            _metadata = metadata;
			_contextMenuMetadata = contextMenuMetadata;
		    SetupToolTip();
		}

        private void ToolTipOpening(object sender, System.EventArgs args)
        {
            // A new view is created on every opening, so the tooltip always reflects the current
            // Metadata.
            ToolTipService.SetToolTip(this, new MarkerToolTipView{DataContext = Metadata});
        }
        
        private void ToolTipClosing(object sender, System.EventArgs args)
        {
            // An empty string rather than null keeps a tooltip value set, so the service keeps
            // raising the opening event, which swaps the real view back in.
            ToolTipService.SetToolTip(this, "");
        }

		/// <summary>
		/// Drawing-related setters call InvalidateVisual so OnRender runs again; Metadata reruns
		/// SetupToolTip instead, and ContextMenuMetadata needs neither because it is read on each
		/// right-click.
		/// </summary>
		public string Shape
		{
			get { return _shape; }
			set
			{
				_shape = value;
				InvalidateVisual();
			}
		}

		public double Size
		{
			get { return _size; }
			set
			{
				_size = value;
				InvalidateVisual();
			}
		}

		public Brush Color
		{
			get { return _color; }
			set
			{
				_color = value;
				InvalidateVisual();
			}
		}

		public string Title
		{
			get { return _title; }
			set
			{
				_title = value;
				InvalidateVisual();
			}
		}

		public bool IsTitleVisible
		{
			get { return _isTitleVisible; }
			set
			{
				_isTitleVisible = value;
				InvalidateVisual();
			}
		}

        public Dictionary<string, string> Metadata
		{
            get { return _metadata; }
            set
			{
                _metadata = value;
			    SetupToolTip();
			}
		}

        private void SetupToolTip()
        {
            if (_metadata == null || !_metadata.Any())
            {
                ToolTipService.SetToolTip(this, null);
			    ToolTipService.SetIsEnabled(this, false);
                return;
            }

			//Recreate tooltip in order to update it's position, because the mouse is allready over the marker when tooltip is initialized.
			ToolTipService.SetToolTip(this, string.Empty);
			ToolTipService.SetIsEnabled(this, true);
        }

		public IEnumerable<MenuItemViewModel> ContextMenuMetadata
	    {
		    get { return _contextMenuMetadata; }
		    set { _contextMenuMetadata = value; }
	    }

		protected override void OnIsMouseDirectlyOverChanged(DependencyPropertyChangedEventArgs args)
		{
			var isMouseOver = (bool)args.NewValue;
			// Fades to 70% opacity while the pointer is over the marker and restores full opacity
			// when it leaves.
			Opacity = isMouseOver ? 0.7 : 1.0;
		}

		protected override void OnMouseRightButtonDown(MouseButtonEventArgs args)
		{
			// A new menu is built and opened on every right-click; a null or empty list shows
			// nothing.
			if (_contextMenuMetadata == null || !_contextMenuMetadata.Any())
				return;

			var menu = new ContextMenu();
			foreach (var item in _contextMenuMetadata)
			{
                menu.Items.Add(new MenuItem() {Header = item.Name, Command = item.Command, CommandParameter = item.CommandParameter});
			}
			menu.IsOpen= true;
		}

		private static readonly Pen _pen = new Pen(Brushes.Black, StrokeThickness);

		protected override void OnRender(DrawingContext drawingContext)
		{
			// Nothing is drawn, not even the title, without a shape or with a non-positive size.
			if (string.IsNullOrEmpty(_shape) || _size <= 0)
				return;

			if (_isTitleVisible)
			{
				var text = new FormattedText(_title ?? string.Empty, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _titleFont, TitleFontSize, Brushes.Black);
				// Centers the title horizontally over the marker, 17 units above it; e.g. size 16
				// with a 40-wide title gives x = (16-40)/2 = -12.
				var point = new Point((_size - text.Width) / 2.0, -17);
				drawingContext.DrawText(text, point);
			}

			// Guidelines at the half-pixel edges 0.5 and size+0.5 snap the 1-unit outline to
			// device pixels, so it renders crisp instead of blurred.
			var guidelineSet = new GuidelineSet();
			guidelineSet.GuidelinesX.Add(0.5);
			guidelineSet.GuidelinesX.Add(_size + 0.5);
			guidelineSet.GuidelinesY.Add(0.5);
			guidelineSet.GuidelinesY.Add(_size + 0.5);
			drawingContext.PushGuidelineSet(guidelineSet);

			var geometry = _geometryCache.GetGeometry(_shape, _size);
			drawingContext.DrawGeometry(Color, _pen, geometry);
		}
	}
}
