/*
 * Keeps a GMap.NET map control's marker collection in step with a set of map layers: site, link,
 * shape and network layers plus three report layers (HIV patient distribution, equipment
 * utilization, EQA performance). Each added layer is wrapped in a per-kind object that holds every
 * marker built for it, and only markers of enabled layers are also placed in the map's shared
 * Markers collection. Each wrapped layer's PropertyChanged event is subscribed, so toggling,
 * rebuilding or restyling a layer edits the shared collection in place. A redraw step then decides
 * which site names show at each location and re-fits the map. Remove and Clear unsubscribe and
 * take markers back out, and expect the layer to have been added first.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using ISite = FenleZa.LabEQIP.Data.Entities.Interfaces.ISite;
using FenleZa.LabEQIP.Desktop.Services.Reporting;
using FenleZa.LabEQIP.Desktop.Services.ShpService;
using FenleZa.LabEQIP.Desktop.View.Controls.MapSync.EQAPerformanceLayer;
using FenleZa.LabEQIP.Desktop.View.Controls.MapSync.EquipmentUtilizationLayer;
using FenleZa.LabEQIP.Desktop.View.Controls.MapSync.HIVPatientsDistributionLayer;
using FenleZa.LabEQIP.Desktop.View.Controls.MapSync.LinkLayer;
using FenleZa.LabEQIP.Desktop.View.Controls.MapSync.MapMarker;
using FenleZa.LabEQIP.Desktop.View.Controls.MapSync.ShapeLayer;
using FenleZa.LabEQIP.Desktop.View.Controls.MapSync.SiteLayer;
using FenleZa.LabEQIP.Desktop.View.Map;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync
{
    /// <summary>
    /// Tracks layers by wrapper lists, one per kind; a layer is looked up in them by Equals, so
    /// each layer object should be added at most once.
    /// </summary>
    public class GMapMarkerCollection : IGMapMarkerCollection
    {
        /// <summary>
        /// Builds the marker visuals for the three report layer kinds; it is resolved from the
        /// default SimpleIoc container in the constructor, so the factory must be registered there
        /// before construction.
        /// </summary>
        private readonly IMapMarkersFactory _markersFactory;
        private readonly MapControl _mapControl;
        /// <summary>
        /// The map control's own Markers collection, not a copy: adding to or removing from it is
        /// what shows or hides a marker on the map. The wrapper lists below keep markers of
        /// disabled layers that are absent from here.
        /// </summary>
        private readonly ObservableCollection<GMapMarker> _markers;
        private readonly List<GMapSiteLayer> _gMapSiteLayers;
        private readonly List<GMapLinkLayer> _gMapLinkLayers;
        private readonly List<GMapShapeLayer> _gMapShapeLayers;
        private readonly List<GMapHIVPatientsDistributionLayer> _gMapHIVPatientsDistributionLayers;
        private readonly List<GMapEquipmentUtilizationLayer> _gMapEquipmentUtilizationLayers;
        private readonly List<GMapEQAPerformanceLayer> _gMapEQAPerformanceLayers; 

        /// <summary>
        /// Only the map's marker collection is taken from the control; ZoomAndCenter is the only
        /// other call made on it here.
        /// </summary>
        public GMapMarkerCollection(MapControl mapControl)
        {
            _mapControl = mapControl;
            _markers = _mapControl.Markers;
            _gMapSiteLayers = new List<GMapSiteLayer>();
            _gMapLinkLayers = new List<GMapLinkLayer>();
            _gMapShapeLayers = new List<GMapShapeLayer>();
            _gMapHIVPatientsDistributionLayers = new List<GMapHIVPatientsDistributionLayer>();
            _gMapEquipmentUtilizationLayers = new List<GMapEquipmentUtilizationLayer>();
            _gMapEQAPerformanceLayers = new List<GMapEQAPerformanceLayer>();
            _markersFactory = SimpleIoc.Default.GetInstance<IMapMarkersFactory>();
        }

        /// <summary>
        /// Site layers are added without redrawing, and the map is redrawn once at the end; network
        /// and report layers still redraw as they are added.
        /// </summary>
        public void AddRange(IEnumerable<IMapLayer> mapLayers)
        {
            foreach (var mapLayer in mapLayers)
                Add(mapLayer, false);
            InvalidateMap();
        }

        /// <summary>
        /// Single-layer entry point: the site-layer branch redraws the map after adding, unlike
        /// AddRange.
        /// </summary>
        public void Add(IMapLayer mapLayer)
        {
            Add(mapLayer, true);
        }

        /// <summary>
        /// Every type test below runs on its own, so an object implementing several layer
        /// interfaces is added once through each matching overload. The doInvalidateMap flag
        /// reaches only the site-layer overload; link and shape overloads never redraw, and network
        /// and report overloads use their own default of redrawing.
        /// </summary>
        public void Add(IMapLayer mapLayer, bool doInvalidateMap)
        {
            var siteLayer = mapLayer as ISiteLayer;
            if (siteLayer != null)
                Add(siteLayer, doInvalidateMap);

            var linkLayer = mapLayer as ILinkLayer;
            if (linkLayer != null)
                Add(linkLayer);

            var shapeLayer = mapLayer as IShapeLayer;
            if (shapeLayer != null)
                Add(shapeLayer);

            // A network layer is not tracked itself; its overload adds its four sub-layers, which
            // are tracked in the site and link lists.
            var optimizationLayer = mapLayer as INetworkLayer;
            if (optimizationLayer != null)
                Add(optimizationLayer);
            
            var hivPatientsDistributionLayer = mapLayer as IHIVPatientsDistributionLayer;
            if (hivPatientsDistributionLayer != null)
                Add(hivPatientsDistributionLayer);

            var equipmentUtilizationLayer = mapLayer as IEquipmentUtilizationLayer;
            if (equipmentUtilizationLayer != null)
                Add(equipmentUtilizationLayer);

            var eqaPerformanceLayer = mapLayer as IEQAPerformanceLayer;
            if (eqaPerformanceLayer != null)
                Add(eqaPerformanceLayer);
        }

        /// <summary>
        /// Mirrors the dispatch of Add. Each typed Remove looks the layer up with Find and reads
        /// its markers, so the layer must have been added before; one never added yields null from
        /// Find.
        /// </summary>
        public void Remove(IMapLayer mapLayer)
        {
            var siteLayer = mapLayer as ISiteLayer;
            if (siteLayer != null)
                Remove(siteLayer);

            var linkLayer = mapLayer as ILinkLayer;
            if (linkLayer != null)
                Remove(linkLayer);

            var shapeLayer = mapLayer as IShapeLayer;
            if (shapeLayer != null)
                Remove(shapeLayer);

            var networkLayer = mapLayer as INetworkLayer;
            if (networkLayer != null)
                Remove(networkLayer);

            var hivPatientsDistributionLayer = mapLayer as IHIVPatientsDistributionLayer;
            if (hivPatientsDistributionLayer != null)
                Remove(hivPatientsDistributionLayer);

            var equipmentUtilizationLayer = mapLayer as IEquipmentUtilizationLayer;
            if (equipmentUtilizationLayer != null)
                Remove(equipmentUtilizationLayer);

            var eqaPerformanceLayer = mapLayer as IEQAPerformanceLayer;
            if (eqaPerformanceLayer != null)
                Remove(eqaPerformanceLayer);
        }

        /// <summary>
        /// Removes layers through the public Remove overloads so each one is also unsubscribed from
        /// its PropertyChanged event. Every list is copied with ToList first because Remove deletes
        /// from the very list being walked, which would break a live enumeration. Network layers
        /// need no loop of their own, since their sub-layers sit in the site and link lists.
        /// </summary>
        public void Clear()
        {
            // Must remove them from within the map collection
            foreach (var siteLayer in _gMapSiteLayers.ToList())
                Remove(siteLayer.SiteLayer);

            foreach (var linkLayer in _gMapLinkLayers.ToList())
                Remove(linkLayer.LinkLayer);

            foreach (var shapeLayer in _gMapShapeLayers.ToList())
                Remove(shapeLayer.ShapeLayer);

            foreach (var hivDistributionLayer in _gMapHIVPatientsDistributionLayers.ToList())
                Remove(hivDistributionLayer.HIVPatientsDistributionLayer);

            foreach (var eqUtilizationLayer in _gMapEquipmentUtilizationLayers.ToList())
                Remove(eqUtilizationLayer.EquipmentUtilizationLayer);

            foreach (var eqaPerformanceLayer in _gMapEQAPerformanceLayers.ToList())
                Remove(eqaPerformanceLayer.EQAPerformanceLayer);

            // Re-fits the map once more after all removals; title visibility is not recomputed
            // here, unlike InvalidateMap.
            _mapControl.ZoomAndCenter();
        }

        #region Site Markers

        /// <summary>
        /// The wrapper is filled with a marker for each geocoded site whether or not the layer is
        /// enabled, so enabling it later only copies existing markers into the map. The redraw
        /// needs both conditions; the non-short-circuit &amp; gives the same result as &amp;&amp;
        /// for these two bools.
        /// </summary>
        public void Add(ISiteLayer siteLayer, bool doInvalidateMap = true)
        {
            // Subscribed before the wrapper is stored, but events raised meanwhile find no wrapper
            // and return early in the handler.
            siteLayer.PropertyChanged += SiteLayerPropertyChanged;

            var gMapSiteLayer = new GMapSiteLayer(siteLayer);
            foreach (var site in siteLayer.Sites)
                AddMarkerForSite(gMapSiteLayer, site);

            _gMapSiteLayers.Add(gMapSiteLayer);

            if (siteLayer.IsEnabled & doInvalidateMap)
                InvalidateMap();
        }

        /// <summary>
        /// Markers are removed from the map whether or not the layer was enabled;
        /// ObservableCollection.Remove just returns false for a marker that is not present.
        /// </summary>
        public void Remove(ISiteLayer siteLayer)
        {
            siteLayer.PropertyChanged -= SiteLayerPropertyChanged;

            var layer = _gMapSiteLayers.Find(s => s.SiteLayer.Equals(siteLayer));
            foreach (var marker in layer.Markers)
                _markers.Remove(marker.Marker);

            _gMapSiteLayers.Remove(layer);

            InvalidateMap();
        }

        /// <summary>
        /// Sites without coordinates get no marker at all, so they are also absent from the wrapper
        /// and cannot appear later by enabling the layer.
        /// </summary>
        private void AddMarkerForSite(GMapSiteLayer gMapSiteLayer, ISite site)
        {
            if (!site.IsGeocoded) return;

            var siteLayer = gMapSiteLayer.SiteLayer;
            // Site names and per-site metadata are passed only to the Marker constructor, which is
            // why a ShowSiteNames change rebuilds markers instead of restyling them. ZIndex comes
            // from the layer's Order, cast to int.
            var gmapMarker = new GMapMarker(new GMap.NET.PointLatLng(site.Latitude.Value, site.Longitude.Value))
                             {
                                 Shape = new Marker(siteLayer.LayerMarker.GeometryPath, siteLayer.MarkerSize, siteLayer.MarkerColor, site.Name, siteLayer.ShowSiteNames, siteLayer.GetMetadata(site), null),
                                 ZIndex = (int)siteLayer.Order
                             };
            gMapSiteLayer.Markers.Add(new GMapSiteMarker(site, gmapMarker));
            if (siteLayer.IsEnabled)
                _markers.Add(gmapMarker);
        }

        /// <summary>
        /// Runs for every property change of a tracked site layer; a sender no longer in the list
        /// is ignored.
        /// </summary>
        private void SiteLayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var siteLayer = (ISiteLayer)sender;
            var gMapSiteLayer = _gMapSiteLayers.Find(s => s.SiteLayer.Equals(siteLayer));
            if (gMapSiteLayer == null)
                return;

            switch (e.PropertyName)
            {
                // Edit-state notifications do not affect markers, so they neither rebuild nor
                // redraw.
                case "HasErrors":
                case "HasChanges":
                    return;
                // Enabling copies all wrapper markers into the map and disabling removes them; the
                // wrapper itself is untouched, so the markers are reused rather than rebuilt.
                case "IsEnabled":
                    if (siteLayer.IsEnabled)
                        foreach (var marker in gMapSiteLayer.Markers)
                            _markers.Add(marker.Marker);
                    else
                        foreach (var marker in gMapSiteLayer.Markers)
                            _markers.Remove(marker.Marker);
                    InvalidateMap();
                    break;
                // Full rebuild: old markers leave the map, the wrapper is emptied, and new markers
                // are built from the current Sites. Removal happens regardless of IsEnabled, while
                // the redraw happens only for an enabled layer.
                case "ShowSiteNames":
                case "Sites":
                    foreach (var marker in gMapSiteLayer.Markers)
                        _markers.Remove(marker.Marker);
                    gMapSiteLayer.Markers.Clear();

                    foreach (var site in siteLayer.Sites)
                        AddMarkerForSite(gMapSiteLayer, site);
                    if (siteLayer.IsEnabled)
                        InvalidateMap();
                    break;
                default:
                    // Any other property name is treated as a possible style change and handled in
                    // place.
                    UpdateSiteMarkerProperty(e.PropertyName, gMapSiteLayer);
                    break;
            }
        }

        /// <summary>
        /// Changes a style value on each existing marker shape in place. The index is taken before
        /// the change so the marker can be written back to the same slot, which raises a Replace
        /// notification on the ObservableCollection and lets the map pick up the new look. Unlike
        /// the link version, this does not redraw.
        /// </summary>
        private void UpdateSiteMarkerProperty(string propertyName, GMapSiteLayer gMapSiteLayer)
        {
            var siteLayer = gMapSiteLayer.SiteLayer;
            foreach (var siteMarker in gMapSiteLayer.Markers)
            {
                var index = _markers.IndexOf(siteMarker.Marker);
                switch (propertyName)
                {
                    case "MarkerColor":
                        ((Marker)siteMarker.Marker.Shape).Color = siteLayer.MarkerColor;
                        break;
                    case "MarkerSize":
                        ((Marker)siteMarker.Marker.Shape).Size = siteLayer.MarkerSize;
                        break;
                    case "LayerMarker":
                        ((Marker)siteMarker.Marker.Shape).Shape = siteLayer.LayerMarker.GeometryPath;
                        break;
                    case "Order":
                        siteMarker.Marker.ZIndex = (int)siteLayer.Order;
                        break;
                    default:
                        // An unrecognised property returns on the first marker; since the name is
                        // the same for all markers, none of them is changed.
                        return;
                }
                // A marker of a disabled layer is not in the map, so IndexOf gives -1 and only its
                // shape is updated.
                if (index >= 0)
                    _markers[index] = siteMarker.Marker;
            }
        }

        /// <summary>
        /// Groups all Marker-shaped markers now on the map by exact position, because markers
        /// stacked on one point would draw overlapping titles.
        /// </summary>
        private void SetMarkerTitlesVisibility()
        {
            var markerGroupings = new Dictionary<PointLatLng, List<GMapMarker>>();
            foreach (var m in _markers.Where(m => m.Shape is Marker))
            {
                List<GMapMarker> markersAtLocation;
                if (!markerGroupings.TryGetValue(m.Position, out markersAtLocation))
                {
                    markersAtLocation = new List<GMapMarker>();
                    markerGroupings.Add(m.Position, markersAtLocation);
                }
                markersAtLocation.Add(m);
            }
            foreach (var markersInLocation in markerGroupings)
            {
                var markers = markersInLocation.Value;
                // A group shows a title if any of its markers belongs to a site layer with
                // ShowSiteNames on; report markers never switch titles on by themselves.
                var isTitleVisible = markers.Any(m => _gMapSiteLayers.Any(sl => sl.SiteLayer.ShowSiteNames && sl.Markers.Any(gm => gm.Marker == m)));
                // Only the largest marker at a point keeps the title. Example: sizes 10, 20 and 15
                // at one point, with one of them from a layer showing names: the size 20 marker
                // gets the title and the other two are hidden. OrderByDescending is stable, so
                // among equal sizes the one earlier in the map collection wins.
                foreach (Marker sm in markers.Select(m => m.Shape).OfType<Marker>().OrderByDescending(s => s.Size))
                {
                    sm.IsTitleVisible = isTitleVisible;
                    isTitleVisible = false;
                }
            }
        }

        #endregion

        #region Link Markers

        /// <summary>
        /// Link layers are added without any redraw or re-fit of the map.
        /// </summary>
        public void Add(ILinkLayer linkLayer)
        {
            linkLayer.PropertyChanged += LinkLayerPropertyChanged;

            var gMapLinkLayer = new GMapLinkLayer(linkLayer);
            foreach (var linkage in linkLayer.Linkages)
                AddMarkerForLink(gMapLinkLayer, linkage);

            _gMapLinkLayers.Add(gMapLinkLayer);
        }

        /// <summary>
        /// Unlike the site version, removing link lines does not redraw the map.
        /// </summary>
        public void Remove(ILinkLayer linkLayer)
        {
            linkLayer.PropertyChanged -= LinkLayerPropertyChanged;

            var layer = _gMapLinkLayers.Find(s => s.LinkLayer.Equals(linkLayer));
            foreach (var marker in layer.Markers)
                _markers.Remove(marker.Marker);

            _gMapLinkLayers.Remove(layer);
        }

        /// <summary>
        /// A link is drawn only when both its site and its test site are geocoded; otherwise no
        /// line is built or tracked.
        /// </summary>
        private void AddMarkerForLink(GMapLinkLayer gMapLinkLayer, ISiteLinkage linkage)
        {
            if (!linkage.Site.IsGeocoded || !linkage.TestSite.IsGeocoded)
                return;

            var linkLayer = gMapLinkLayer.LinkLayer;
            var originLatLng = new PointLatLng(linkage.Site.Latitude.Value, linkage.Site.Longitude.Value);
            var destinationLatLng = new PointLatLng(linkage.TestSite.Latitude.Value, linkage.TestSite.Longitude.Value);
            // The line runs from the site to the test site. Geometry.Parse reads the arrow's path
            // string in WPF path markup and throws on text it cannot parse.
            var polyline = new MapLine(new[] { originLatLng, destinationLatLng })
            {
                ZIndex = (int)linkLayer.Order,
                Arrow = System.Windows.Media.Geometry.Parse(linkLayer.Arrow.GeometryPath),
                LineThickness = linkLayer.LineThickness,
                IsDirectionReverted = linkLayer.Arrow.IsDirectionReverted,
                IsCapInMiddle = linkLayer.Arrow.IsCapInMiddle,
                Shape = new System.Windows.Shapes.Path
                        {
                            Fill = GetFillBrush(linkLayer),
                            Stroke = linkLayer.LineColor,
                            StrokeThickness = linkLayer.LineThickness
                        }
            };

            gMapLinkLayer.Markers.Add(new GMapLinkMarker(linkage.Site, linkage.TestSite, polyline));
            if (linkLayer.IsEnabled)
                _markers.Add(polyline);
        }

        /// <summary>
        /// In WPF path markup a trailing Z closes the figure, so a closed arrow head is filled with
        /// the line colour and an open one gets a transparent fill. Example: "M0,0 L5,5 L0,10 z" is
        /// filled; "M0,0 L5,5 L0,10" is not. ToUpper makes the test case-insensitive.
        /// </summary>
        private System.Windows.Media.Brush GetFillBrush(ILinkLayer linkLayer)
        {
            return linkLayer.Arrow.GeometryPath.ToUpper().EndsWith("Z") ? linkLayer.LineColor : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
        }

        /// <summary>
        /// Link changes re-fit the map with ZoomAndCenter directly rather than InvalidateMap, so
        /// site title visibility is not recomputed for them.
        /// </summary>
        private void LinkLayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var linkLayer = (ILinkLayer)sender;
            var gMapLinkLayer = _gMapLinkLayers.Find(s => s.LinkLayer.Equals(linkLayer));
            if (gMapLinkLayer == null)
                return;

            switch (e.PropertyName)
            {
                case "HasErrors":
                case "HasChanges":
                    return;
                case "IsEnabled":
                    if (linkLayer.IsEnabled)
                        foreach (var marker in gMapLinkLayer.Markers)
                            _markers.Add(marker.Marker);
                    else
                        foreach (var marker in gMapLinkLayer.Markers)
                            _markers.Remove(marker.Marker);
                    _mapControl.ZoomAndCenter();
                    break;
                // Rebuilds all lines from the current Linkages and re-fits the map, whether or not
                // the layer is enabled.
                case "Linkages":
                    foreach (var marker in gMapLinkLayer.Markers)
                        _markers.Remove(marker.Marker);
                    gMapLinkLayer.Markers.Clear();

                    foreach (var linkage in gMapLinkLayer.LinkLayer.Linkages)
                        AddMarkerForLink(gMapLinkLayer, linkage);

                    _mapControl.ZoomAndCenter();
                    break;
                default:
                    UpdateLinkMarkerProperty(e.PropertyName, gMapLinkLayer);
                    break;
            }
        }

        /// <summary>
        /// Unlike the site and shape versions, an unrecognised property matches no case but still
        /// writes each marker back and redraws the map.
        /// </summary>
        private void UpdateLinkMarkerProperty(string propertyName, GMapLinkLayer gMapLinkLayer)
        {
            var linkLayer = gMapLinkLayer.LinkLayer;
            foreach (var linkMarker in gMapLinkLayer.Markers)
            {
                var index = _markers.IndexOf(linkMarker.Marker);
                var marker = (MapLine)linkMarker.Marker;
                switch (propertyName)
                {
                    // Thickness is stored both on the MapLine and on its Path shape, so both are
                    // set to keep them equal.
                    case "LineThickness":
                        marker.LineThickness = linkLayer.LineThickness;
                        ((System.Windows.Shapes.Path)marker.Shape).StrokeThickness = linkLayer.LineThickness;
                        break;
                    case "Arrow":
                        marker.Arrow = System.Windows.Media.Geometry.Parse(linkLayer.Arrow.GeometryPath);
                        marker.IsDirectionReverted = linkLayer.Arrow.IsDirectionReverted;
                        marker.IsCapInMiddle = linkLayer.Arrow.IsCapInMiddle;
                        ((System.Windows.Shapes.Path)marker.Shape).Fill = GetFillBrush(linkLayer);
                        break;
                    // The fill is recomputed too, since a closed arrow head is filled with the
                    // line colour.
                    case "LineColor":
                        ((System.Windows.Shapes.Path)marker.Shape).Fill = GetFillBrush(linkLayer);
                        ((System.Windows.Shapes.Path)marker.Shape).Stroke = linkLayer.LineColor;
                        break;
                    case "Order":
                        marker.ZIndex = (int)linkLayer.Order;
                        break;
                }

                // Lines of a disabled layer are not on the map; for them only the shape is
                // updated.
                if (index >= 0)
                    _markers[index] = linkMarker.Marker;
            }
            InvalidateMap();
        }


        #endregion

        #region Shape Markers

        /// <summary>
        /// Shape layers are added without redrawing; Remove and shape-set changes do redraw.
        /// </summary>
        public void Add(IShapeLayer shapeLayer)
        {
            shapeLayer.PropertyChanged += ShapeLayerPropertyChanged;

            var gMapShapeLayer = new GMapShapeLayer(shapeLayer);
            foreach (var figureShape in shapeLayer.Shapes)
                AddShapeForShapeLayer(gMapShapeLayer, figureShape);

            _gMapShapeLayers.Add(gMapShapeLayer);
        }

        public void Remove(IShapeLayer shapeLayer)
        {
            shapeLayer.PropertyChanged -= ShapeLayerPropertyChanged;

            var layer = _gMapShapeLayers.Find(s => s.ShapeLayer.Equals(shapeLayer));
            foreach (var marker in layer.Markers)
                _markers.Remove(marker.Marker);

            _gMapShapeLayers.Remove(layer);

            InvalidateMap();
        }

        /// <summary>
        /// MapShape.Create builds the map element from the wrapper and figure; the figure's
        /// metadata is stored beside it in the wrapper.
        /// </summary>
        private void AddShapeForShapeLayer(GMapShapeLayer gMapShapeLayer, FigureShape figureShape)
        {
            var shape = MapShape.Create(gMapShapeLayer, figureShape);
            gMapShapeLayer.Markers.Add(new GMapShapeMarker(shape, figureShape.Metadata));
            if (gMapShapeLayer.ShapeLayer.IsEnabled)
                _markers.Add(shape);
        }

        /// <summary>
        /// Same pattern as the site handler, but a Shapes rebuild redraws even when the layer is
        /// disabled.
        /// </summary>
        private void ShapeLayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var shapeLayer = (IShapeLayer)sender;
            var gMapShapeLayer = _gMapShapeLayers.Find(s => s.ShapeLayer.Equals(shapeLayer));
            if (gMapShapeLayer == null)
                return;

            switch (e.PropertyName)
            {
                case "HasErrors":
                case "HasChanges":
                    return;
                case "Shapes":
                    foreach (var marker in gMapShapeLayer.Markers)
                        _markers.Remove(marker.Marker);
                    gMapShapeLayer.Markers.Clear();

                    foreach (var shape in gMapShapeLayer.ShapeLayer.Shapes)
                        AddShapeForShapeLayer(gMapShapeLayer, shape);

                    InvalidateMap();
                    break;
                case "IsEnabled":
                    if (shapeLayer.IsEnabled)
                        foreach (var marker in gMapShapeLayer.Markers)
                            _markers.Add(marker.Marker);
                    else
                        foreach (var marker in gMapShapeLayer.Markers)
                            _markers.Remove(marker.Marker);
                    InvalidateMap();
                    break;
                default:
                    UpdateShapeLayerProperty(e.PropertyName, gMapShapeLayer);
                    break;
            }
        }

        /// <summary>
        /// Restyles each existing shape element in place and writes the marker back to its slot so
        /// the collection raises a Replace notification; no redraw follows.
        /// </summary>
        private void UpdateShapeLayerProperty(string propertyName, GMapShapeLayer gMapShapeLayer)
        {
            var shapeLayer = gMapShapeLayer.ShapeLayer;
            foreach (var shapeMarker in gMapShapeLayer.Markers)
            {
                var oldIndex = _markers.IndexOf(shapeMarker.Marker);
                var shapeMapMarker = (MapShape)shapeMarker.Marker;

                switch (propertyName)
                {
                    case "LineThickness":
                        ((MapUIElement)shapeMapMarker.Shape).StrokeThickness = shapeLayer.LineThickness;
                        break;
                    case "LineColor":
                        ((MapUIElement)shapeMapMarker.Shape).Stroke = shapeLayer.LineColor;
                        break;
                    case "FillColor":
                        ((MapUIElement)shapeMapMarker.Shape).Fill = shapeLayer.FillColor;
                        break;
                    case "FillOpacity":
                        ((MapUIElement)shapeMapMarker.Shape).FillOpacity = shapeLayer.FillOpacity;
                        break;
                    case "Order":
                        shapeMapMarker.ZIndex = (int)shapeLayer.Order;
                        break;
                    default:
                        // An unknown property ends the method on the first shape, leaving all
                        // shapes unchanged.
                        return;
                }

                if (oldIndex >= 0)
                    _markers[oldIndex] = shapeMarker.Marker;
            }
        }


        #endregion

        #region Optimization Layer Markers

        /// <summary>
        /// Adds the four sub-layers one by one, each with its own event subscription and wrapper,
        /// without redrawing, then redraws once if asked. Adding unassigned sites first places
        /// their markers earlier in the map collection, which matters only for title tie-breaks.
        /// </summary>
        public void Add(INetworkLayer networkLayer, bool doInvalidateMap = true)
        {
            Add(networkLayer.UnassignedSiteLayer, false);
            Add(networkLayer.SiteLayer, false);
            Add(networkLayer.TestSiteLayer, false);
            Add(networkLayer.LinkLayer, false);
            if (doInvalidateMap)
                InvalidateMap();
        }
        
        /// <summary>
        /// Each of the three site sub-layer removals redraws the map; the link sub-layer removal
        /// does not.
        /// </summary>
        public void Remove(INetworkLayer optimizationLayer)
        {
            Remove(optimizationLayer.SiteLayer);
            Remove(optimizationLayer.TestSiteLayer);
            Remove(optimizationLayer.UnassignedSiteLayer);
            Remove(optimizationLayer.LinkLayer);
        }

        #endregion

        #region HIVPatientsDistribution Layer Markers

        /// <summary>
        /// Report layer: markers are built for every entry in SitesInfo by the markers factory,
        /// with no geocoding check here.
        /// </summary>
        public void Add(IHIVPatientsDistributionLayer hivDistributionLayer, bool doInvalidateMap = true)
        {
            hivDistributionLayer.PropertyChanged += HIVPatientsDistributionLayerPropertyChanged;

            var gMapHIVDistributionLayer = new GMapHIVPatientsDistributionLayer(hivDistributionLayer);
            foreach (var site in hivDistributionLayer.SitesInfo)
                AddMarkerForSite(gMapHIVDistributionLayer, site);

            _gMapHIVPatientsDistributionLayers.Add(gMapHIVDistributionLayer);

            if (hivDistributionLayer.IsEnabled & doInvalidateMap)
                InvalidateMap();
        }

        public void Remove(IHIVPatientsDistributionLayer hivDistributionLayer)
        {
            hivDistributionLayer.PropertyChanged -= HIVPatientsDistributionLayerPropertyChanged;

            var layer = _gMapHIVPatientsDistributionLayers.Find(s => s.HIVPatientsDistributionLayer.Equals(hivDistributionLayer));
            foreach (var marker in layer.Markers)
                _markers.Remove(marker.Marker);

            _gMapHIVPatientsDistributionLayers.Remove(layer);

            InvalidateMap();
        }

        /// <summary>
        /// The layer's MarkerColor is read only when a marker is built, so a later colour change
        /// shows only after SitesInfo changes.
        /// </summary>
        private void AddMarkerForSite(GMapHIVPatientsDistributionLayer gMapHIVDistributionLayer, HIVPatientReportSiteMarkerInfo site)
        {
            var hivDistributionLayer = gMapHIVDistributionLayer.HIVPatientsDistributionLayer;
            var gmapMarker = _markersFactory.GetHIVPatientsDistributionReportMarker(hivDistributionLayer.MarkerColor, site);
            gMapHIVDistributionLayer.Markers.Add(new GMapHIVPatientsDistributionMarker(site, gmapMarker));
            if (hivDistributionLayer.IsEnabled)
                _markers.Add(gmapMarker);
        }

        /// <summary>
        /// Only IsEnabled and SitesInfo are acted on; every other property change, MarkerColor
        /// included, is ignored.
        /// </summary>
        private void HIVPatientsDistributionLayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var hivDistributionLayer = (IHIVPatientsDistributionLayer)sender;
            var gMapHIVDistributionLayer = _gMapHIVPatientsDistributionLayers.Find(s => s.HIVPatientsDistributionLayer.Equals(hivDistributionLayer));
            if (gMapHIVDistributionLayer == null)
                return;

            switch (e.PropertyName)
            {
                case "HasErrors":
                case "HasChanges":
                    return;
                case "IsEnabled":
                    if (hivDistributionLayer.IsEnabled)
                        foreach (var marker in gMapHIVDistributionLayer.Markers)
                            _markers.Add(marker.Marker);
                    else
                        foreach (var marker in gMapHIVDistributionLayer.Markers)
                            _markers.Remove(marker.Marker);
                    InvalidateMap();
                    break;
                // Rebuilds from the current SitesInfo; the redraw follows only when the layer is
                // enabled.
                case "SitesInfo":
                    foreach (var marker in gMapHIVDistributionLayer.Markers)
                        _markers.Remove(marker.Marker);
                    gMapHIVDistributionLayer.Markers.Clear();

                    foreach (var site in hivDistributionLayer.SitesInfo)
                        AddMarkerForSite(gMapHIVDistributionLayer, site);
                    if (hivDistributionLayer.IsEnabled)
                        InvalidateMap();
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region EquipmentUtilization Layer Markers

        /// <summary>
        /// Same scheme as the HIV layer, but the factory builds each marker from the site info
        /// alone, with no layer colour.
        /// </summary>
        public void Add(IEquipmentUtilizationLayer equipmentUtilizationLayer, bool doInvalidateMap = true)
        {
            equipmentUtilizationLayer.PropertyChanged += EquipmentUtilizationLayerPropertyChanged;

            var gMapEquipmentUtilizationLayer = new GMapEquipmentUtilizationLayer(equipmentUtilizationLayer);
            foreach (var site in equipmentUtilizationLayer.SitesInfo)
                AddMarkerForSite(gMapEquipmentUtilizationLayer, site);

            _gMapEquipmentUtilizationLayers.Add(gMapEquipmentUtilizationLayer);

            if (equipmentUtilizationLayer.IsEnabled & doInvalidateMap)
                InvalidateMap();
        }

        public void Remove(IEquipmentUtilizationLayer equipmentUtilizationLayer)
        {
            equipmentUtilizationLayer.PropertyChanged -= EquipmentUtilizationLayerPropertyChanged;

            var layer = _gMapEquipmentUtilizationLayers.Find(s => s.EquipmentUtilizationLayer.Equals(equipmentUtilizationLayer));
            foreach (var marker in layer.Markers)
                _markers.Remove(marker.Marker);

            _gMapEquipmentUtilizationLayers.Remove(layer);

            InvalidateMap();
        }

        /// <summary>
        /// Builds the marker for one site through the factory; whether it is placed on the map is
        /// decided by the layer's IsEnabled at build time.
        /// </summary>
        private void AddMarkerForSite(GMapEquipmentUtilizationLayer gMapEquipmentUtilizationLayer, EquipmentUtilizationReportSiteMarkerInfo site)
        {
            var equipmentUtilizationLayer = gMapEquipmentUtilizationLayer.EquipmentUtilizationLayer;
            var gmapMarker = _markersFactory.GetEquipmentUtilizationReportMarker(site);
            gMapEquipmentUtilizationLayer.Markers.Add(new GMapEquipmentUtilizationMarker(site, gmapMarker));
            if (equipmentUtilizationLayer.IsEnabled)
                _markers.Add(gmapMarker);
        }

        /// <summary>
        /// Handles only enabling and SitesInfo rebuilds; other property changes leave the markers
        /// as they are.
        /// </summary>
        private void EquipmentUtilizationLayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var equipmentUtilizationLayer = (IEquipmentUtilizationLayer)sender;
            var gMapEquipmentUtilizationLayer = _gMapEquipmentUtilizationLayers.Find(s => s.EquipmentUtilizationLayer.Equals(equipmentUtilizationLayer));
            if (gMapEquipmentUtilizationLayer == null)
                return;

            switch (e.PropertyName)
            {
                case "HasErrors":
                case "HasChanges":
                    return;
                case "IsEnabled":
                    if (equipmentUtilizationLayer.IsEnabled)
                        foreach (var marker in gMapEquipmentUtilizationLayer.Markers)
                            _markers.Add(marker.Marker);
                    else
                        foreach (var marker in gMapEquipmentUtilizationLayer.Markers)
                            _markers.Remove(marker.Marker);
                    InvalidateMap();
                    break;
                case "SitesInfo":
                    foreach (var marker in gMapEquipmentUtilizationLayer.Markers)
                        _markers.Remove(marker.Marker);
                    gMapEquipmentUtilizationLayer.Markers.Clear();

                    foreach (var site in equipmentUtilizationLayer.SitesInfo)
                        AddMarkerForSite(gMapEquipmentUtilizationLayer, site);
                    if (equipmentUtilizationLayer.IsEnabled)
                        InvalidateMap();
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region EQAPerformance Layer Markers

        /// <summary>
        /// Same scheme as the equipment utilization layer: every site info gets a factory-built
        /// marker, and only enabled layers put them on the map.
        /// </summary>
        public void Add(IEQAPerformanceLayer eqaPerformanceLayer, bool doInvalidateMap = true)
        {
            eqaPerformanceLayer.PropertyChanged += EQAPerformanceLayerPropertyChanged;

            var gMapEqaPerformanceLayer = new GMapEQAPerformanceLayer(eqaPerformanceLayer);
            foreach (var site in eqaPerformanceLayer.SitesInfo)
                AddMarkerForSite(gMapEqaPerformanceLayer, site);

            _gMapEQAPerformanceLayers.Add(gMapEqaPerformanceLayer);

            if (eqaPerformanceLayer.IsEnabled & doInvalidateMap)
                InvalidateMap();
        }

        public void Remove(IEQAPerformanceLayer eqaPerformanceLayer)
        {
            eqaPerformanceLayer.PropertyChanged -= EQAPerformanceLayerPropertyChanged;

            var layer = _gMapEQAPerformanceLayers.Find(s => s.EQAPerformanceLayer.Equals(eqaPerformanceLayer));
            foreach (var marker in layer.Markers)
                _markers.Remove(marker.Marker);

            _gMapEQAPerformanceLayers.Remove(layer);

            InvalidateMap();
        }

        /// <summary>
        /// The marker is built from the site info alone; the layer contributes only its IsEnabled
        /// state.
        /// </summary>
        private void AddMarkerForSite(GMapEQAPerformanceLayer gMapEqaPerformanceLayer, EQAPerformanceReportSiteMarkerInfo site)
        {
            var eqaPerformanceLayer = gMapEqaPerformanceLayer.EQAPerformanceLayer;
            var gmapMarker = _markersFactory.GetEQAPerformanceReportMarker(site);
            gMapEqaPerformanceLayer.Markers.Add(new GMapEQAPerformanceMarker(site, gmapMarker));
            if (eqaPerformanceLayer.IsEnabled)
                _markers.Add(gmapMarker);
        }

        /// <summary>
        /// Like the other report handlers, ignores every property other than IsEnabled and
        /// SitesInfo.
        /// </summary>
        private void EQAPerformanceLayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var eqaPerformanceLayer = (IEQAPerformanceLayer)sender;
            var gMapEqaPerformanceLayer = _gMapEQAPerformanceLayers.Find(s => s.EQAPerformanceLayer.Equals(eqaPerformanceLayer));
            if (gMapEqaPerformanceLayer == null)
                return;

            switch (e.PropertyName)
            {
                case "HasErrors":
                case "HasChanges":
                    return;
                case "IsEnabled":
                    if (eqaPerformanceLayer.IsEnabled)
                        foreach (var marker in gMapEqaPerformanceLayer.Markers)
                            _markers.Add(marker.Marker);
                    else
                        foreach (var marker in gMapEqaPerformanceLayer.Markers)
                            _markers.Remove(marker.Marker);
                    InvalidateMap();
                    break;
                case "SitesInfo":
                    foreach (var marker in gMapEqaPerformanceLayer.Markers)
                        _markers.Remove(marker.Marker);
                    gMapEqaPerformanceLayer.Markers.Clear();

                    foreach (var site in eqaPerformanceLayer.SitesInfo)
                        AddMarkerForSite(gMapEqaPerformanceLayer, site);
                    if (eqaPerformanceLayer.IsEnabled)
                        InvalidateMap();
                    break;
                default:
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Used after markers join or leave the map: titles are first decided over everything now
        /// in the collection, then the control re-fits the view.
        /// </summary>
        private void InvalidateMap()
        {
            SetMarkerTitlesVisibility();
            _mapControl.ZoomAndCenter();
        }
    }
}
