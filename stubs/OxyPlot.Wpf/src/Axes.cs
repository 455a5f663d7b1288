// Stand-in for OxyPlot's WPF axis elements, written from this program's callers: each is declared in
// XAML and turned into an OxyPlot.Core axis when its PlotView builds the model.
using System.Collections;
using System.Windows;
using CoreAxes = OxyPlot.Axes;

namespace OxyPlot.Wpf
{
	public abstract class Axis : FrameworkElement
	{
		/// <summary>
		/// Unlike OxyPlot's own axis elements, whose properties invalidate the plot when they
		/// change, none of these registers a change callback, so a new value shows only once the
		/// view rebuilds its model through InvalidatePlot.
		/// </summary>
		public static readonly DependencyProperty PositionProperty =
			DependencyProperty.Register("Position", typeof(CoreAxes.AxisPosition), typeof(Axis), new PropertyMetadata(CoreAxes.AxisPosition.Left));

		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title", typeof(string), typeof(Axis), new PropertyMetadata(null));

		public static readonly DependencyProperty MinimumProperty =
			DependencyProperty.Register("Minimum", typeof(double), typeof(Axis), new PropertyMetadata(double.NaN));

		public static readonly DependencyProperty MaximumProperty =
			DependencyProperty.Register("Maximum", typeof(double), typeof(Axis), new PropertyMetadata(double.NaN));

		public static readonly DependencyProperty AbsoluteMinimumProperty =
			DependencyProperty.Register("AbsoluteMinimum", typeof(double), typeof(Axis), new PropertyMetadata(double.MinValue));

		public static readonly DependencyProperty AbsoluteMaximumProperty =
			DependencyProperty.Register("AbsoluteMaximum", typeof(double), typeof(Axis), new PropertyMetadata(double.MaxValue));

		public static readonly DependencyProperty IsZoomEnabledProperty =
			DependencyProperty.Register("IsZoomEnabled", typeof(bool), typeof(Axis), new PropertyMetadata(true));

		public CoreAxes.AxisPosition Position
		{
			get { return (CoreAxes.AxisPosition)GetValue(PositionProperty); }
			set { SetValue(PositionProperty, value); }
		}

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public double Minimum
		{
			get { return (double)GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}

		public double Maximum
		{
			get { return (double)GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}

		public double AbsoluteMinimum
		{
			get { return (double)GetValue(AbsoluteMinimumProperty); }
			set { SetValue(AbsoluteMinimumProperty, value); }
		}

		public double AbsoluteMaximum
		{
			get { return (double)GetValue(AbsoluteMaximumProperty); }
			set { SetValue(AbsoluteMaximumProperty, value); }
		}

		public bool IsZoomEnabled
		{
			get { return (bool)GetValue(IsZoomEnabledProperty); }
			set { SetValue(IsZoomEnabledProperty, value); }
		}

		/// <summary>
		/// Only these seven settings reach the Core axis; OxyPlot's own elements also carry over
		/// many appearance properties (fonts, colours, grid lines, ticks) that this stub does not
		/// declare.
		/// </summary>
		internal CoreAxes.Axis CreateModel()
		{
			var axis = CreateAxis();
			axis.Position = Position;
			axis.Title = Title;
			axis.Minimum = Minimum;
			axis.Maximum = Maximum;
			axis.AbsoluteMinimum = AbsoluteMinimum;
			axis.AbsoluteMaximum = AbsoluteMaximum;
			axis.IsZoomEnabled = IsZoomEnabled;
			return axis;
		}

		protected abstract CoreAxes.Axis CreateAxis();
	}

	/// <summary>Labels taken from ItemsSource: each item itself, or its LabelField property.</summary>
	public class CategoryAxis : Axis
	{
		public static readonly DependencyProperty ItemsSourceProperty =
			DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(CategoryAxis), new PropertyMetadata(null));

		public static readonly DependencyProperty LabelFieldProperty =
			DependencyProperty.Register("LabelField", typeof(string), typeof(CategoryAxis), new PropertyMetadata(null));

		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public string LabelField
		{
			get { return (string)GetValue(LabelFieldProperty); }
			set { SetValue(LabelFieldProperty, value); }
		}

		protected override CoreAxes.Axis CreateAxis() => new CoreAxes.CategoryAxis { ItemsSource = ItemsSource, LabelField = LabelField };
	}

	public class LinearAxis : Axis
	{
		protected override CoreAxes.Axis CreateAxis() => new CoreAxes.LinearAxis();
	}
}
