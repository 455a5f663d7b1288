/*
 * Holds a network link map layer that draws lines between sites and their test sites.
 * ArrowListItem turns a stored arrow shape into a drawable geometry. Visibility, order and name
 * live only in fields of the view model, while thickness, color and arrow are stored on the entity
 * and saved on change. Linkages start empty and are replaced by LoadRelatedEntities, which filters
 * the given items and removes duplicates. SetDefaults fills the stored styling for a new layer,
 * and Export hands the whole view model to the IShpExport service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.Services.ShpService;
using FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;
using System.Windows;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map
{
    public class ArrowListItem
    {
        public ArrowListItem(LinkLayerArrow arrow)
        {
            Arrow = arrow;
            // A path ending in Z, in either case, closes its figure, and that marks the arrow as
            // filled.
            IsFilled = arrow.GeometryPath.ToUpper().EndsWith("Z");
            Geometry = TransformArrow(arrow);
        }

        public LinkLayerArrow Arrow { get; private set; }
        public Geometry Geometry { get; private set; }
        public bool IsFilled { get; private set; }

        /// <summary>
        /// Builds a preview: a 100-unit horizontal line, with the arrow shape rotated to face along
        /// it and moved to the cap point.
        /// </summary>
        private Geometry TransformArrow(LinkLayerArrow arrow)
        {
            var start = new Point(0, 0);
            var end = new Point(100, 0);
            if (arrow.IsDirectionReverted)
            {
                var t = start;
                start = end;
                end = t;
            }
            // When the cap is in the middle, it sits 1/1.8 of the way from start to end. Forward
            // this gives (55.6, 0); reverted it gives 100 - 55.6 = (44.4, 0). Otherwise the cap
            // sits at the end point.
            Point center = arrow.IsCapInMiddle
                                ? new Point(start.X + (end.X - start.X) / 1.8, start.Y + (end.Y - start.Y) / 1.8)
                                : end;

            var transform = new TransformGroup();
            // The rotation comes first, so the shape turns about the origin and then moves to the
            // cap point. Reversing the order would swing it around the origin after the move.
            transform.Children.Add(new RotateTransform(arrow.IsDirectionReverted ? -90 : 90));
            transform.Children.Add(new TranslateTransform(center.X, center.Y));

            // The clone carries its own Transform and leaves the parsed geometry unchanged.
            var geometry = Geometry.Parse(arrow.GeometryPath).Clone();
            geometry.Transform = transform;
            var group = new GeometryGroup();
            group.Children.Add(geometry);
            group.Children.Add(new LineGeometry { StartPoint = start, EndPoint = end });
            return group;
        }
    }

    public class OptimizationNetworkLinkLayerViewModel : EntityViewModelBase<NetworkLinkMapLayer>, ILinkLayer
    {
        protected readonly ILayersRelatedDataProvider DataProvider;
        bool _isEnabled;

        /// <summary>
        /// Visibility, order and name start at their type defaults and are never read from the
        /// entity.
        /// </summary>
        public OptimizationNetworkLinkLayerViewModel(NetworkLinkMapLayer model)
            : base(model)
        {
            DataProvider = SimpleIoc.Default.GetInstance<ILayersRelatedDataProvider>();
            Linkages = new ObservableCollection<ISiteLinkage>();
            PropertyChanged += ModelUpdatedEventHandler;
        }

        #region Properties

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        long _order;
        public long Order
        {
            get { return _order; }
            set
            {
                _order = value;
                RaisePropertyChanged(() => Order);
            }
        }

        string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// Only the entity is deleted; no MapLayer is touched here.
        /// </summary>
        public void Delete()
        {
            Model.Delete();
        }

        /// <summary>
        /// The exporter receives the view model itself, so it sees the current Linkages and
        /// styling.
        /// </summary>
        public void Export(string filePath)
        {
            var exporter = SimpleIoc.Default.GetInstance<IShpExport>();
            exporter.ExportLinkLayer(this, filePath);
        }

        public IEnumerable<ISiteLinkage> Linkages { get; protected set; }

        /// <summary>
        /// Each setter raises a notification that the handler turns into a save, so calling this
        /// writes the entity three times.
        /// </summary>
        public void SetDefaults()
        {
            LineThickness = 1;
            LineColor = DataProvider.GetUniqueColor();
            Arrow = CSObject<LinkLayerArrow, int>.List().FirstItem;
        }

        /// <summary>
        /// Virtual so that derived layers can load their own linkages.
        /// </summary>
        public virtual void LoadRelatedEntities(IEnumerable linkages)
        {
            // Drops items whose TestSite is null or equal to Site, then removes duplicates as
            // judged by SiteLinkageComparer. Cast throws if an item is not an ISiteLinkage.
            Linkages = linkages.Cast<ISiteLinkage>().Where(o => !o.Site.Equals(o.TestSite) && o.TestSite != null).Distinct(new SiteLinkageComparer()).ToList();
            RaisePropertyChanged(() => Linkages);
        }

        public long Id
        {
            get { return Model.Id; }
        }

        public double LineThickness
        {
            get { return Model.LineThickness; }
            set
            {
                Model.LineThickness = value;
                RaisePropertyChanged(() => LineThickness);
            }
        }

        public List<SolidColorBrush> MarkerColors
        {
            get { return DataProvider.MarkerColors; }
        }

        public Brush LineColor
        {
            // Uses the same string mapping as the marker colors: the stored brush text must match
            // one of MarkerColors, or the getter returns null.
            get { return !String.IsNullOrWhiteSpace(Model.LineColor) ? MarkerColors.FirstOrDefault(c => c.ToString() == Model.LineColor) : null; }
            set
            {
                Model.LineColor = value == null ? string.Empty : value.ToString();
                RaisePropertyChanged(() => LineColor);
            }
        }

        public LinkLayerArrow Arrow
        {
            get { return Model.Arrow; }
            set
            {
                Model.Arrow = value;
                RaisePropertyChanged(() => Arrow);
            }
        }

        #endregion

        protected void ModelUpdatedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // The in-memory only properties are skipped so that toggling visibility, order or name,
            // or reloading the linkages, does not write the model.
            if (e.PropertyName == "HasErrors" || e.PropertyName == "HasChanges" || e.PropertyName == "IsEnabled" || e.PropertyName == "Order" || e.PropertyName == "Name" || e.PropertyName == "Linkages")
                return;
            Model.Save();
        }
    }
}
