// Stand-in for OxyPlot's WPF PlotView, written from this program's callers: it holds an OxyPlot.Core
// PlotModel (the one set as Model, or one built from the axes and series declared in XAML) and does
// not draw it; OxyPlot.Core's exporters render that model (ActualModel).
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using CoreAxes = OxyPlot.Axes;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
	public class PlotView : Control
	{
		public static readonly DependencyProperty ModelProperty =
			DependencyProperty.Register("Model", typeof(PlotModel), typeof(PlotView), new PropertyMetadata(null));

		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title", typeof(string), typeof(PlotView), new PropertyMetadata(null));

		private PlotModel _declaredModel = new PlotModel();

		public PlotView()
		{
			Axes = new ObservableCollection<Axis>();
			Series = new ObservableCollection<Series>();
			// Axes and series become logical children, so their bindings see this view's DataContext.
			Axes.CollectionChanged += Elements_CollectionChanged;
			Series.CollectionChanged += Elements_CollectionChanged;
			Loaded += (sender, e) => InvalidatePlot(true);
		}

		/// <summary>A model given in code; when null, the model is built from Axes and Series.</summary>
		public PlotModel Model
		{
			get { return (PlotModel)GetValue(ModelProperty); }
			set { SetValue(ModelProperty, value); }
		}

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public ObservableCollection<Axis> Axes { get; }

		public ObservableCollection<Series> Series { get; }

		/// <summary>The model shown: Model, or the one built from Axes and Series at the last InvalidatePlot.</summary>
		public PlotModel ActualModel => Model ?? _declaredModel;

		/// <summary>Rebuilds the model from Axes and Series (unless Model is set) and updates it, reading the items again when refreshData is true.</summary>
		public void InvalidatePlot(bool refreshData = true)
		{
			if (Model == null)
				_declaredModel = BuildModel();
			((IPlotModel)ActualModel).Update(refreshData);
		}

		/// <summary>Zooms every axis that allows zooming about its centre by the factor 1 + delta (0 leaves the ranges as they are).</summary>
		public void ZoomAllAxes(double delta)
		{
			ActualModel.ZoomAllAxes(1 + delta);
		}

		protected override IEnumerator LogicalChildren => Axes.Cast<object>().Concat(Series).GetEnumerator();

		/// <summary>
		/// Column series lay their values along the first axis that is not a category axis, and
		/// across the first category axis; a linear axis at the left is added when none is declared.
		/// </summary>
		private PlotModel BuildModel()
		{
			var model = new PlotModel { Title = Title };
			foreach (var axis in Axes)
				model.Axes.Add(axis.CreateModel());
			var categoryAxis = model.Axes.OfType<CoreAxes.CategoryAxis>().FirstOrDefault();
			var valueAxis = model.Axes.FirstOrDefault(axis => !(axis is CoreAxes.CategoryAxis));
			if (valueAxis == null && Series.OfType<ColumnSeries>().Any())
				model.Axes.Add(valueAxis = new CoreAxes.LinearAxis { Position = CoreAxes.AxisPosition.Left });
			for (var i = 0; i < model.Axes.Count; i++)
				model.Axes[i].Key = "Axis" + i;
			foreach (var series in Series)
				model.Series.Add(series.CreateModel(categoryAxis, valueAxis));
			return model;
		}

		private void Elements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
				foreach (var element in e.OldItems)
					RemoveLogicalChild(element);
			if (e.NewItems != null)
				foreach (var element in e.NewItems)
					AddLogicalChild(element);
		}
	}
}
