// Stand-in for GMap.NET's WPF map control and markers, written from this program's callers: no
// tiles, no network; the markers' shapes are placed on a plain panel by Web Mercator projection.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using GMap.NET.Internals;

namespace GMap.NET.WindowsPresentation
{
	/// <summary>A marker whose shape must be rebuilt when the map's zoom changes.</summary>
	public interface IShapable
	{
		void RegenerateShape(GMapControl map);
	}

	/// <summary>A shape shown with its top-left corner at Position; ZIndex orders the shapes.</summary>
	public class GMapMarker
	{
		private UIElement _shape;
		private int _zIndex;

		public GMapMarker(PointLatLng position)
		{
			Position = position;
		}

		public PointLatLng Position { get; set; }

		public UIElement Shape
		{
			get { return _shape; }
			set
			{
				_shape = value;
				if (value != null)
					Panel.SetZIndex(value, _zIndex);
			}
		}

		public int ZIndex
		{
			get { return _zIndex; }
			set
			{
				_zIndex = value;
				if (_shape != null)
					Panel.SetZIndex(_shape, value);
			}
		}
	}

	/// <summary>A line through Points, anchored at the first point.</summary>
	public class GMapRoute : GMapMarker, IShapable
	{
		public GMapRoute(IEnumerable<PointLatLng> points) : this(points.ToList())
		{
		}

		private GMapRoute(List<PointLatLng> points) : base(points.FirstOrDefault())
		{
			Points = points;
		}

		public List<PointLatLng> Points { get; }

		public virtual void RegenerateShape(GMapControl map)
		{
			if (map == null || Points.Count == 0)
				return;
			Position = Points[0];
			var anchor = map.FromLatLngToLocal(Position);
			Shape = map.CreateRoutePath(Points.Select(point => map.FromLatLngToLocal(point)).Select(local => new Point(local.X - anchor.X, local.Y - anchor.Y)).ToList());
		}
	}

	/// <summary>
	/// The map: a panel that shows each marker's shape at the marker's position, projected at the
	/// current zoom around the current centre. The left/top of the panel is what the map shows at
	/// its top-left corner; dragging with DragButton moves the map and the wheel zooms it.
	/// </summary>
	public class GMapControl : Panel, IDisposable
	{
		private const int MinZoom = 1;
		private const int MaxZoom = 18;

		private double _zoom = MinZoom;
		private PointLatLng _position;
		private bool _childrenChanged;
		private RectLatLng? _fittedRect;
		private Point _dragPoint;

		public GMapControl()
		{
			Markers = new ObservableCollection<GMapMarker>();
			Markers.CollectionChanged += Markers_CollectionChanged;
			Background = Brushes.Transparent;
			ClipToBounds = true;
		}

		/// <summary>Raised whenever the zoom changes.</summary>
		public event Action OnMapZoomChanged;

		/// <summary>Raised while the user drags the map.</summary>
		public event Action OnMapDrag;

		public ObservableCollection<GMapMarker> Markers { get; }

		public GMaps Manager => Singleton<GMaps>.Instance;

		public MouseButton DragButton { get; set; } = MouseButton.Right;

		/// <summary>When true, the wheel zooms the map even over a marker's shape.</summary>
		public bool IgnoreMarkerOnMouseWheel { get; set; }

		/// <summary>Draws a small cross at the centre when set.</summary>
		public Pen CenterCrossPen { get; set; }

		public bool IsDragging { get; private set; }

		public double Zoom
		{
			get { return _zoom; }
			set
			{
				var zoom = Math.Max(MinZoom, Math.Min(MaxZoom, value));
				_fittedRect = null;
				if (zoom == _zoom)
					return;
				_zoom = zoom;
				foreach (var shapable in Markers.OfType<IShapable>())
					shapable.RegenerateShape(this);
				_childrenChanged = true;
				InvalidateMeasure();
				InvalidateVisual();
				OnMapZoomChanged?.Invoke();
			}
		}

		/// <summary>The centre of the map in world pixels at the current zoom.</summary>
		public GPoint PositionPixel => ToGPoint(MercatorProjection.ToPixel(_position, _zoom));

		public RectLatLng ViewArea
		{
			get
			{
				var topLeft = FromLocalToLatLng(new Point(0, 0));
				var bottomRight = FromLocalToLatLng(new Point(ActualWidth, ActualHeight));
				return RectLatLng.FromLTRB(topLeft.Lng, topLeft.Lat, bottomRight.Lng, bottomRight.Lat);
			}
		}

		public GPoint FromLatLngToLocal(PointLatLng point)
		{
			var pixel = MercatorProjection.ToPixel(point, _zoom) - MercatorProjection.ToPixel(_position, _zoom);
			return ToGPoint(new Point(pixel.X + ActualWidth / 2, pixel.Y + ActualHeight / 2));
		}

		/// <summary>Moves the map's content by (x, y) pixels.</summary>
		public void Offset(int x, int y)
		{
			_fittedRect = null;
			_position = FromLocalToLatLng(new Point(ActualWidth / 2 - x, ActualHeight / 2 - y));
			InvalidateArrange();
		}

		/// <summary>Centres the rectangle and takes the largest zoom at which it fits the control.</summary>
		public bool SetZoomToFitRect(RectLatLng rect)
		{
			var zoom = MaxZoom;
			Point topLeft, bottomRight;
			while (true)
			{
				topLeft = MercatorProjection.ToPixel(new PointLatLng(rect.Top, rect.Left), zoom);
				bottomRight = MercatorProjection.ToPixel(new PointLatLng(rect.Bottom, rect.Right), zoom);
				// One pixel of slack, so a view area handed between two maps of one size keeps its zoom.
				if (zoom == MinZoom || (bottomRight.X - topLeft.X <= ActualWidth + 1 && bottomRight.Y - topLeft.Y <= ActualHeight + 1))
					break;
				zoom--;
			}
			_position = MercatorProjection.FromPixel(new Point((topLeft.X + bottomRight.X) / 2, (topLeft.Y + bottomRight.Y) / 2), zoom);
			Zoom = zoom;
			InvalidateArrange();
			// Fitted again when the control's size changes, e.g. once it is first laid out.
			_fittedRect = rect;
			return true;
		}

		/// <summary>Fits the markers (those with the given ZIndex, if one is given); false when there are none.</summary>
		public bool ZoomAndCenterMarkers(int? zIndex)
		{
			var rect = GetRectOfAllMarkers(zIndex);
			return rect.HasValue && SetZoomToFitRect(rect.Value);
		}

		/// <summary>The rectangle around the markers' positions and route points; null when there are none.</summary>
		public RectLatLng? GetRectOfAllMarkers(int? zIndex = null)
		{
			var points = Markers
				.Where(marker => zIndex == null || marker.ZIndex == zIndex)
				.SelectMany(marker => marker is GMapRoute route ? route.Points : new List<PointLatLng> { marker.Position })
				.ToList();
			if (points.Count == 0)
				return null;
			return RectLatLng.FromLTRB(points.Min(p => p.Lng), points.Max(p => p.Lat), points.Max(p => p.Lng), points.Min(p => p.Lat));
		}

		public Path CreateRoutePath(List<Point> localPath) => CreatePath(localPath, false);

		public Path CreatePolygonPath(List<Point> localPath) => CreatePath(localPath, true);

		/// <summary>There are no tiles to reload: the map is only drawn again.</summary>
		public void ReloadMap()
		{
			InvalidateArrange();
			InvalidateVisual();
		}

		/// <summary>No tile loading runs, so there is nothing to release.</summary>
		public void Dispose()
		{
		}

		private static Path CreatePath(List<Point> localPath, bool isClosed)
		{
			var geometry = new StreamGeometry();
			using (var context = geometry.Open())
			{
				context.BeginFigure(localPath[0], isClosed, isClosed);
				context.PolyLineTo(localPath.Skip(1).ToList(), true, true);
			}
			return new Path { Data = geometry, Stroke = Brushes.Navy, StrokeThickness = 2 };
		}

		private static GPoint ToGPoint(Point point) => new GPoint((long)Math.Round(point.X), (long)Math.Round(point.Y));

		private PointLatLng FromLocalToLatLng(Point local)
		{
			var center = MercatorProjection.ToPixel(_position, _zoom);
			return MercatorProjection.FromPixel(new Point(center.X + local.X - ActualWidth / 2, center.Y + local.Y - ActualHeight / 2), _zoom);
		}

		private void Markers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
				foreach (var shapable in e.NewItems.OfType<IShapable>())
					shapable.RegenerateShape(this);
			_childrenChanged = true;
			InvalidateMeasure();
		}

		/// <summary>The shapes become the panel's children here, once per layout pass after the markers change.</summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			if (_childrenChanged)
			{
				_childrenChanged = false;
				Children.Clear();
				foreach (var marker in Markers.Where(m => m.Shape != null))
					Children.Add(marker.Shape);
			}
			foreach (UIElement child in Children)
				child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			return new Size();
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			foreach (var marker in Markers.Where(m => m.Shape != null))
			{
				var local = FromLatLngToLocal(marker.Position);
				marker.Shape.Arrange(new Rect(new Point(local.X, local.Y), marker.Shape.DesiredSize));
			}
			return finalSize;
		}

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			if (_fittedRect.HasValue)
				SetZoomToFitRect(_fittedRect.Value);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
			if (CenterCrossPen == null)
				return;
			var center = new Point(ActualWidth / 2, ActualHeight / 2);
			drawingContext.DrawLine(CenterCrossPen, center - new Vector(5, 0), center + new Vector(5, 0));
			drawingContext.DrawLine(CenterCrossPen, center - new Vector(0, 5), center + new Vector(0, 5));
		}

		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.ChangedButton != DragButton || !CaptureMouse())
				return;
			_dragPoint = e.GetPosition(this);
			IsDragging = true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!IsDragging)
				return;
			var point = e.GetPosition(this);
			var x = (int)(point.X - _dragPoint.X);
			var y = (int)(point.Y - _dragPoint.Y);
			if (x == 0 && y == 0)
				return;
			_dragPoint.Offset(x, y);
			Offset(x, y);
			OnMapDrag?.Invoke();
		}

		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.ChangedButton == DragButton)
				ReleaseMouseCapture();
		}

		protected override void OnLostMouseCapture(MouseEventArgs e)
		{
			base.OnLostMouseCapture(e);
			IsDragging = false;
		}

		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
			base.OnMouseWheel(e);
			if (!IgnoreMarkerOnMouseWheel && e.OriginalSource != this)
				return;
			Zoom += e.Delta > 0 ? 1 : -1;
			e.Handled = true;
		}
	}
}
