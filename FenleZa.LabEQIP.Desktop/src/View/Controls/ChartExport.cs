using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using PlotView = OxyPlot.Wpf.PlotView;

namespace FenleZa.LabEQIP.Desktop.View.Controls
{
    /// <summary>
    /// Writes a chart to a PNG, PDF or SVG file, or its visible data to the clipboard. A missing
    /// chart, or one without series, raises ArgumentNullException, which callers report as an
    /// empty chart. The last argument of the file exports is false at every call and changes
    /// nothing.
    /// </summary>
    public static class ChartExport
    {
        /// <summary>
        /// Saves the chart as it appears on screen, at 96 DPI.
        /// </summary>
        public static void ExportToPng(PlotView plotView, string fileName, bool reserved)
        {
            // Only checks that the chart has series: the bitmap is taken from the control.
            GetModel(plotView);
            double width = plotView.ActualWidth;
            double height = plotView.ActualHeight;

            // Drawing through a VisualBrush places the chart at the origin of the bitmap, whatever
            // its offset inside its parent.
            var visual = new DrawingVisual();
            using (DrawingContext drawingContext = visual.RenderOpen())
            {
                drawingContext.DrawRectangle(new VisualBrush(plotView), null, new Rect(0, 0, width, height));
            }
            var bitmap = new RenderTargetBitmap((int)width, (int)height, 96d, 96d, PixelFormats.Pbgra32);
            bitmap.Render(visual);

            var encoder = new PngBitmapEncoder { Frames = { BitmapFrame.Create(bitmap) } };
            using (var stream = File.Create(fileName))
            {
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// The page takes the chart's on-screen size, one point per unit.
        /// </summary>
        public static void ExportToPdf(PlotView plotView, string fileName, bool reserved)
        {
            PlotModel model = GetModel(plotView);
            var exporter = new PdfExporter { Width = plotView.ActualWidth, Height = plotView.ActualHeight };
            using (var stream = File.Create(fileName))
            {
                exporter.Export(model, stream);
            }
        }

        public static void ExportToSvg(PlotView plotView, string fileName, bool reserved)
        {
            PlotModel model = GetModel(plotView);
            var exporter = new SvgExporter { Width = plotView.ActualWidth, Height = plotView.ActualHeight };
            using (var stream = File.Create(fileName))
            {
                exporter.Export(model, stream);
            }
        }

        /// <summary>
        /// Copies the chart title, then for each visible series its title and one tab-separated
        /// line per item (category or X value, then value), so the text pastes into a worksheet.
        /// </summary>
        public static void CopyToClipboard(PlotView plotView)
        {
            PlotModel model = GetModel(plotView);
            // Reads the items again, so bar items and axes reflect the current data.
            ((IPlotModel)model).Update(true);

            var text = new StringBuilder();
            text.AppendLine(plotView.Title ?? model.Title);
            foreach (Series series in model.Series.Where(s => s.IsVisible))
            {
                text.AppendLine();
                text.AppendLine(series.Title);
                foreach (KeyValuePair<string, double> row in GetRows(series))
                    text.AppendLine(row.Key + "\t" + row.Value);
            }
            Clipboard.SetText(text.ToString());
        }

        private static PlotModel GetModel(PlotView plotView)
        {
            if (plotView == null)
                throw new ArgumentNullException("plotView");
            PlotModel model = plotView.ActualModel;
            if (!model.Series.Any())
                throw new ArgumentNullException("plotView", "The chart has no series.");
            return model;
        }

        private static IEnumerable<KeyValuePair<string, double>> GetRows(Series series)
        {
            var barSeries = series as BarSeries;
            if (barSeries != null)
            {
                // Items read from ItemsSource have no category index of their own: they take their
                // position.
                Axis categoryAxis = ((IBarSeries)barSeries).CategoryAxis;
                return barSeries.ActualItems.Select((item, index) =>
                    Row(categoryAxis.FormatValue(item.CategoryIndex >= 0 ? item.CategoryIndex : index), item.Value));
            }

            var pieSeries = series as PieSeries;
            if (pieSeries != null)
                return pieSeries.Slices.Select(slice => Row(slice.Label, slice.Value));

            var pointSeries = series as DataPointSeries;
            if (pointSeries != null)
                return GetPoints(pointSeries).Select(point => Row(pointSeries.XAxis.FormatValue(point.X), point.Y));

            return Enumerable.Empty<KeyValuePair<string, double>>();
        }

        /// <summary>
        /// The points of the series, or its items: DataPoints, or objects read through DataFieldX
        /// and DataFieldY.
        /// </summary>
        private static IEnumerable<DataPoint> GetPoints(DataPointSeries series)
        {
            if (series.ItemsSource == null)
                return series.Points;

            return series.ItemsSource.Cast<object>().Select(item => item is DataPoint
                ? (DataPoint)item
                : new DataPoint(Axis.ToDouble(new ReflectionPath(series.DataFieldX).GetValue(item)),
                                Axis.ToDouble(new ReflectionPath(series.DataFieldY).GetValue(item))));
        }

        private static KeyValuePair<string, double> Row(string label, double value)
        {
            return new KeyValuePair<string, double>(label, value);
        }
    }
}
