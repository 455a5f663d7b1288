/*
 * Map screen that keeps the map's markers matched to the view model's MapLayers through a sync
 * adapter, and reapplies them when that property changes. On unload it stores the main map as the
 * start page's map thumbnail. Dispose releases the map view before the base disposes the view
 * model.
 */
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.View.Controls.MapSync;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;
using FenleZa.LabEQIP.Desktop.ViewModel;

namespace FenleZa.LabEQIP.Desktop.View.Screens
{
    [ScreenDataContext(typeof(MapScreenViewModel))]
    public partial class MapScreen : ScreenBase
    {
        private readonly MarkersSyncAdapter _markersSyncAdapter;
        
        public MapScreen(object dataContext) : base(dataContext)
        {
            InitializeComponent();
            Unloaded += CreateThumbnail;
            // The adapter needs MapView, which exists only after InitializeComponent. SetMapLayers
            // then pushes the initial layers.
            _markersSyncAdapter = new MarkersSyncAdapter(MapView.MainMap);
            SetMapLayers();
            ((MapScreenViewModel)dataContext).PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a notification named exactly MapLayers triggers a resync. A null or empty name,
            // which means all properties changed, does not.
            if (e.PropertyName == "MapLayers")
            {
                SetMapLayers();
            }
        }

        private void SetMapLayers()
        {
            _markersSyncAdapter.SetMapLayers(((MapScreenViewModel)DataContext).MapLayers);
        }

        private void CreateThumbnail(object sender, RoutedEventArgs e)
        {
            var startPage = SimpleIoc.Default.GetInstance<StartPageViewModel>();
            startPage.SetThumbnail(MapView.MainMap, StartPageViewModel.Thumbnail.Map);
        }

        public override void Dispose()
        {
            MapView.Dispose();
            base.Dispose();
        }
    }
}
