/*
 * WPF element that draws one geometry with a fill brush and a pen, used as the visual of shape
 * markers. Every visual property is a dependency property flagged AffectsRender, so any change
 * redraws the element. Setting FillOpacity replaces Fill with a copy carrying that opacity.
 * Hovering fades the element and rebuilds a tooltip listing the Metadata key/value pairs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync.MapMarker
{
    public class MapUIElement : FrameworkElement
    {
        /// <summary>
        /// Key/value pairs shown in the hover tooltip; the tooltip is enabled only when there is at
        /// least one entry.
        /// </summary>
        public Dictionary<string, string> Metadata
        {
            get { return (Dictionary<string, string>)GetValue(MetadataProperty); }
            set { SetValue(MetadataProperty, value); }
        }

        public Geometry Data
        {
            get { return (Geometry)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        public double FillOpacity
        {
            get { return (double)GetValue(FillOpacityProperty); }
            set { SetValue(FillOpacityProperty, value); }
        }

        public static readonly DependencyProperty MetadataProperty = DependencyProperty.Register(name: "Metadata", propertyType: typeof(Dictionary<string, string>), ownerType: typeof(MapUIElement), typeMetadata: new FrameworkPropertyMetadata(defaultValue: null, flags: FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(Geometry), typeof(MapUIElement), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(MapUIElement), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(name: "StrokeThickness", propertyType: typeof(double), ownerType: typeof(MapUIElement), typeMetadata: new FrameworkPropertyMetadata(defaultValue: 0.0, flags: FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(MapUIElement), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Defaults to 0.0. The callback runs on each change and works on a copy of Fill rather
        /// than the brush itself, so a brush that is frozen or shared with other elements is not
        /// altered.
        /// </summary>
        public static readonly DependencyProperty FillOpacityProperty = DependencyProperty.Register(name: "FillOpacity", propertyType: typeof(double), ownerType: typeof(MapUIElement), typeMetadata: new FrameworkPropertyMetadata(defaultValue: 0.0, flags: FrameworkPropertyMetadataOptions.AffectsRender, propertyChangedCallback: new PropertyChangedCallback(FillOpacityPropertyChanged)));

        /// <summary>
        /// Reads the current Fill, so Fill needs to be set first; MapShape.Create sets them in that
        /// order. Setting Fill again later replaces the adjusted copy and loses the opacity. For
        /// example, FillOpacity 0.5 over a red Fill stores a red copy with Opacity 0.5.
        /// </summary>
        private static void FillOpacityPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var mapUiElement = sender as MapUIElement;
            if (mapUiElement == null)
            {
                return;
            }
            var newBrush = mapUiElement.Fill.Clone();
            newBrush.Opacity = mapUiElement.FillOpacity;
            mapUiElement.SetValue(FillProperty, newBrush);
        }

        /// <summary>
        /// Fill, outline and geometry are drawn in one call, and the pen is rebuilt on every render
        /// from Stroke and StrokeThickness.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawGeometry(Fill, new Pen(Stroke, StrokeThickness), Data);
        }

        /// <summary>
        /// Entering multiplies Opacity by 0.2 and leaving divides by 0.2, so 1.0 goes to 0.2 and
        /// back to 1.0; the two must stay paired for the opacity to return. The tooltip is rebuilt
        /// on both changes, so it shows the current Metadata.
        /// </summary>
        protected override void OnIsMouseDirectlyOverChanged(DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                Opacity *= 0.2;
            }
            else
            {
                Opacity /= 0.2;
            }
            SetToolTip(this);
        }

        private static void SetToolTip(MapUIElement mapUiElement)
        {
            // Each metadata entry becomes a row: the key in gray, then the value in bold black. A
            // template factory cannot hold column definitions, so the row is a horizontal panel.
            var keyBindingFactory = new FrameworkElementFactory(typeof(TextBlock));
            keyBindingFactory.SetValue(TextBlock.TextProperty, new System.Windows.Data.Binding("Key"));
            keyBindingFactory.SetValue(TextBlock.ForegroundProperty, Brushes.Gray);
            keyBindingFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
            var valueBindingFactory = new FrameworkElementFactory(typeof(TextBlock));
            valueBindingFactory.SetValue(TextBlock.TextProperty, new System.Windows.Data.Binding("Value"));
            valueBindingFactory.SetValue(TextBlock.ForegroundProperty, Brushes.Black);
            valueBindingFactory.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            valueBindingFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
            var rowFactory = new FrameworkElementFactory(typeof(StackPanel));
            rowFactory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            rowFactory.AppendChild(keyBindingFactory);
            rowFactory.AppendChild(valueBindingFactory);
            var metadataItemsControl = new ItemsControl
            {
                ItemsSource = mapUiElement.Metadata,
                ItemTemplate = new DataTemplate { VisualTree = rowFactory }
            };
            // The ItemsControl itself is the tooltip content. With no metadata the tooltip is
            // switched off, and when shown it stays up for 120000 ms, two minutes.
            ToolTipService.SetToolTip(mapUiElement, metadataItemsControl);
            ToolTipService.SetIsEnabled(mapUiElement, mapUiElement.Metadata.Any());
            ToolTipService.SetShowDuration(mapUiElement, 120000);
        }
    }
}
