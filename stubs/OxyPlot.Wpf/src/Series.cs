// Stand-in for OxyPlot's WPF series elements, written from this program's callers: each is declared
// in XAML and turned into an OxyPlot.Core series when its PlotView builds the model (a column series
// becomes a Core BarSeries drawn upright along the category axis).
using System.Collections;
using System.Windows;
using System.Windows.Media;
using CoreAxes = OxyPlot.Axes;
using CoreSeries = OxyPlot.Series;

namespace OxyPlot.Wpf
{
	public abstract class Series : FrameworkElement
	{
		public static readonly DependencyProperty ItemsSourceProperty =
			DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(Series), new PropertyMetadata(null));

		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title", typeof(string), typeof(Series), new PropertyMetadata(null));

		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		internal abstract CoreSeries.Series CreateModel(CoreAxes.CategoryAxis categoryAxis, CoreAxes.Axis valueAxis);

		/// <summary>An unset (fully transparent) colour leaves the choice to the model.</summary>
		protected static OxyColor ToOxyColor(Color color) =>
			color.A == 0 ? OxyColors.Automatic : OxyColor.FromArgb(color.A, color.R, color.G, color.B);
	}

	/// <summary>Upright bars, one per item of ItemsSource, of height ValueField.</summary>
	public class ColumnSeries : Series
	{
		public static readonly DependencyProperty ValueFieldProperty =
			DependencyProperty.Register("ValueField", typeof(string), typeof(ColumnSeries), new PropertyMetadata(null));

		public static readonly DependencyProperty FillColorProperty =
			DependencyProperty.Register("FillColor", typeof(Color), typeof(ColumnSeries), new PropertyMetadata(Colors.Transparent));

		public static readonly DependencyProperty IsStackedProperty =
			DependencyProperty.Register("IsStacked", typeof(bool), typeof(ColumnSeries), new PropertyMetadata(false));

		public static readonly DependencyProperty LabelFormatStringProperty =
			DependencyProperty.Register("LabelFormatString", typeof(string), typeof(ColumnSeries), new PropertyMetadata(null));

		public string ValueField
		{
			get { return (string)GetValue(ValueFieldProperty); }
			set { SetValue(ValueFieldProperty, value); }
		}

		public Color FillColor
		{
			get { return (Color)GetValue(FillColorProperty); }
			set { SetValue(FillColorProperty, value); }
		}

		public bool IsStacked
		{
			get { return (bool)GetValue(IsStackedProperty); }
			set { SetValue(IsStackedProperty, value); }
		}

		/// <summary>The label drawn on each column; "{0}" is the column's value.</summary>
		public string LabelFormatString
		{
			get { return (string)GetValue(LabelFormatStringProperty); }
			set { SetValue(LabelFormatStringProperty, value); }
		}

		// A Core BarSeries runs its bars along its X axis across its Y axis, so the value axis is the
		// X axis and the (horizontal) category axis the Y axis.
		internal override CoreSeries.Series CreateModel(CoreAxes.CategoryAxis categoryAxis, CoreAxes.Axis valueAxis) =>
			new CoreSeries.BarSeries
			{
				ItemsSource = ItemsSource,
				Title = Title,
				ValueField = ValueField,
				FillColor = ToOxyColor(FillColor),
				IsStacked = IsStacked,
				LabelFormatString = LabelFormatString,
				XAxisKey = valueAxis?.Key,
				YAxisKey = categoryAxis?.Key
			};
	}

	/// <summary>
	/// A line through the items of ItemsSource: DataPoints, or items read through DataFieldX and
	/// DataFieldY.
	/// </summary>
	public class LineSeries : Series
	{
		public static readonly DependencyProperty DataFieldXProperty =
			DependencyProperty.Register("DataFieldX", typeof(string), typeof(LineSeries), new PropertyMetadata(null));

		public static readonly DependencyProperty DataFieldYProperty =
			DependencyProperty.Register("DataFieldY", typeof(string), typeof(LineSeries), new PropertyMetadata(null));

		public static readonly DependencyProperty ColorProperty =
			DependencyProperty.Register("Color", typeof(Color), typeof(LineSeries), new PropertyMetadata(Colors.Transparent));

		public string DataFieldX
		{
			get { return (string)GetValue(DataFieldXProperty); }
			set { SetValue(DataFieldXProperty, value); }
		}

		public string DataFieldY
		{
			get { return (string)GetValue(DataFieldYProperty); }
			set { SetValue(DataFieldYProperty, value); }
		}

		public Color Color
		{
			get { return (Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}

		internal override CoreSeries.Series CreateModel(CoreAxes.CategoryAxis categoryAxis, CoreAxes.Axis valueAxis) =>
			new CoreSeries.LineSeries
			{
				ItemsSource = ItemsSource,
				Title = Title,
				DataFieldX = DataFieldX,
				DataFieldY = DataFieldY,
				Color = ToOxyColor(Color)
			};
	}
}
