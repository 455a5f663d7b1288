/*
 * Declares the dependency properties of a map shape view: geometry, stroke, fill and fill opacity
 * for drawing, plus a metadata dictionary. Two change callbacks keep derived state in step. A
 * Metadata change recomputes ToolTipVisible, and a FillOpacity change swaps in a copy of Fill
 * carrying that opacity.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenleZa.LabEQIP.Desktop.View.Map
{
    public partial class MapShapeView
    {
        public static readonly DependencyProperty MetadataProperty = DependencyProperty.Register(
            "Metadata", typeof(Dictionary<string, string>), typeof(MapShapeView), 
            new PropertyMetadata(null, MetadataPropertyChanged));

        public Dictionary<string, string> Metadata
        {
            get { return (Dictionary<string, string>)GetValue(MetadataProperty); } 
            set { SetValue(MetadataProperty, value); } 
        }

        /// <summary>
        /// ToolTipVisible becomes true only for a non-null dictionary with at least one entry, so
        /// an empty or cleared Metadata hides the tooltip.
        /// </summary>
        private static void MetadataPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var control = sender as MapShapeView;
            if (control == null) return;

            control.SetValue(ToolTipVisibleProperty, control.Metadata != null && control.Metadata.Any());
        }

        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
            "Data", typeof (Geometry), typeof (MapShapeView), new PropertyMetadata(null));

        public Geometry Data
        {
            get { return (Geometry) GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Stroke and Fill both default to red and StrokeThickness to 0.2 when not set.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            "Stroke", typeof (Brush), typeof (MapShapeView), new PropertyMetadata(Brushes.Red));

        public Brush Stroke
        {
            get { return (Brush) GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            "StrokeThickness", typeof (double), typeof (MapShapeView), new PropertyMetadata(0.2));

        public double StrokeThickness
        {
            get { return (double) GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            "Fill", typeof (Brush), typeof (MapShapeView), new PropertyMetadata(Brushes.Red));

        public Brush Fill
        {
            get { return (Brush) GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        public static readonly DependencyProperty FillOpacityProperty = DependencyProperty.Register(
            "FillOpacity", typeof (double), typeof (MapShapeView), 
            new PropertyMetadata(0.0, FillOpacityPropertyChanged));

        /// <summary>
        /// Clones Fill before changing Opacity, because the default Brushes.Red is frozen and a
        /// shared brush must not be altered. Opacity is applied only when FillOpacity changes, so a
        /// Fill assigned afterwards keeps its own opacity; set Fill first. The 0.0 default never
        /// runs this callback, so the initial fill stays at its own opacity until FillOpacity is
        /// set.
        /// </summary>
        private static void FillOpacityPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var control = sender as MapShapeView;
            if (control == null) return;

            var brush = control.Fill.Clone();
            brush.Opacity = control.FillOpacity;
            control.SetValue(FillProperty, brush);
        }

        public double FillOpacity
        {
            get { return (double) GetValue(FillOpacityProperty); }
            set { SetValue(FillOpacityProperty, value); }
        }

        /// <summary>
        /// Derived from Metadata by MetadataPropertyChanged; a value set directly is overwritten on
        /// the next Metadata change.
        /// </summary>
        public static readonly DependencyProperty ToolTipVisibleProperty = DependencyProperty.Register(
            "ToolTipVisible", typeof (bool), typeof (MapShapeView),
            new PropertyMetadata(false));

        public bool ToolTipVisible
        {
            get { return (bool) GetValue(ToolTipVisibleProperty); }
            set { SetValue(ToolTipVisibleProperty, value); }
        }

        public MapShapeView()
        {
            InitializeComponent();
        }
    }
}
