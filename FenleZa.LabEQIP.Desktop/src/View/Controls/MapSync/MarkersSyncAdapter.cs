using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using FenleZa.LabEQIP.Desktop.View.Controls.MapSync.HIVPatientsDistributionLayer;
using FenleZa.LabEQIP.Desktop.View.Controls.MapSync.LinkLayer;
using FenleZa.LabEQIP.Desktop.View.Controls.MapSync.ShapeLayer;
using FenleZa.LabEQIP.Desktop.View.Controls.MapSync.SiteLayer;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync
{
    /// <summary>
    /// Карта между группой слоев и доменной моделью слоев. <br />
    /// 1. Добавляем в карту слои при загрузке приложения (с <see cref="Clear"/>). <br />
    /// 2. Добавляем вновь в карту добавленные слои (когда пользователь добавил новый слой). <br />
    /// 3. Обновляем маркеры при удалении слоя. <br />
    /// </summary>
    public class MarkersSyncAdapter
    {
        // IMapLayer <---> GMapLayer
        private readonly IGMapMarkerCollection _gMapMarkerCollection;
        /// <summary>
        /// Kept so Clear can unsubscribe from the same view it subscribed to.
        /// </summary>
        private ICollectionView _mapLayersView;

        /// <summary>
        /// The marker collection is bound to this one map control for the adapter's lifetime.
        /// </summary>
        public MarkersSyncAdapter(MapControl mapControl)
        {
            _gMapMarkerCollection = new GMapMarkerCollection(mapControl);
        }

        public void SetMapLayers(IEnumerable<IMapLayer> mapLayers)
        {
            // GetDefaultView is asked before the null check; the guard below still returns early
            // when either the list or its view is null, leaving nothing subscribed.
            var mapLayersView = CollectionViewSource.GetDefaultView(mapLayers);
            if (mapLayers == null || mapLayersView == null)
            {
                return;
            }
            _mapLayersView = mapLayersView;
            // Calling this twice without Clear subscribes twice and leaves the first view
            // subscribed, so every change would be applied twice.
            _mapLayersView.CollectionChanged += MapLayersView_CollectionChanged;
            // Existing layers are added once here; later additions and removals arrive only
            // through the view's change events.
            _gMapMarkerCollection.AddRange(mapLayers);
        }

        /// <summary>
        /// Adds a single layer without subscribing to any collection changes.
        /// </summary>
        public void SetMapLayers(IMapLayer mapLayer)
        {
            _gMapMarkerCollection.Add(mapLayer);
        }

        public void Clear()
        {
            if (_mapLayersView != null)
            {
                // Unsubscribe before dropping the view so removals in the old list no longer touch
                // the map.
                _mapLayersView.CollectionChanged -= MapLayersView_CollectionChanged;
                _mapLayersView = null;
            }
            _gMapMarkerCollection.Clear();
        }

        /// <summary>
        /// Removals are applied before additions, so a Replace or Move that passes the same layer
        /// in both lists ends with that layer on the map.
        /// </summary>
        private void MapLayersView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset names no items, so every layer's markers go and the layers left in the view
            // are added again.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _gMapMarkerCollection.Clear();
                _gMapMarkerCollection.AddRange(_mapLayersView.OfType<IMapLayer>());
            }
            // Items that are not IMapLayer are skipped silently.
            var newMapLayers = e.NewItems != null ? e.NewItems.OfType<IMapLayer>() : null;
            var oldMapLayers = e.OldItems != null ? e.OldItems.OfType<IMapLayer>() : null;
            if (oldMapLayers != null)
            {
                foreach (var removableMapLayer in oldMapLayers)
                {
                    _gMapMarkerCollection.Remove(removableMapLayer);
                }
            }
            if (newMapLayers != null)
            {
                foreach (var mapLayer in newMapLayers)
                {
                    _gMapMarkerCollection.Add(mapLayer);
                }
            }
        }
    }
}
