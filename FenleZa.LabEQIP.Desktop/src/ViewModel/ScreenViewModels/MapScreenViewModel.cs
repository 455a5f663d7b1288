/*
 * Manages the layer list of a map screen. It loads stored layers of several kinds into one
 * observable collection, sorted by descending Order, and offers commands to add, delete, rename,
 * reorder and export layers. Adding a layer asks GetNewName for a numbered name that is not yet in
 * the store, then creates and selects the layer view model; setting SelectedLayer also recomputes
 * whether export is offered. Reordering goes through Move and CanMove, and every change to the
 * collection fires a handler that renumbers Order so the first item holds the highest value.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections.Specialized;

using GalaSoft.MvvmLight.Command;

using FenleZa.LabEQIP.Desktop.ViewModel.Map;
using FenleZa.LabEQIP.Desktop.View.Windows;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;

using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Common;

using Microsoft.Win32;

namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels
{
    public class MapScreenViewModel : ScreenViewModelBase
    {
        public ICommand AddSiteLayerCommand { get; private set; }
        public ICommand AddLinkLayerCommand { get; private set; }
        public ICommand AddOptimizationLinkLayerCommand { get; private set; }
        public ICommand AddShapeLayerCommand { get; private set; }
        public ICommand AddHIVPatientsDistributionLayerCommand { get; private set; }
        public ICommand AddEquipmentUtilizationLayerCommand { get; private set; }
        public ICommand AddEQAPerformanceLayerCommand { get; private set; }
        public ICommand DeleteLayerCommand { get; private set; }
        public ICommand RenameLayerCommand { get; private set; }
        public ICommand UpLayerCommand { get; private set; }
        public ICommand DownLayerCommand { get; private set; }
        public ICommand ExportToShpMapLayerCommand { get; private set; }

        /// <summary>
        /// Backs SelectedLayer; the handlers read it directly, and each one returns without doing
        /// anything while it is null.
        /// </summary>
        private IMapLayer _selectedLayer;
        /// <summary>
        /// Written only by the SelectedLayer setter, which raises its change notification.
        /// </summary>
        public bool CanExecuteExportToShp { get; private set; }

        /// <summary>
        /// MapLayers must exist before LoadMapLayers runs, because that method clears the
        /// collection and then fills it.
        /// </summary>
        public MapScreenViewModel()
        {
            Title = StringResources.Map_Title;
            Height = 650;
            AddSiteLayerCommand                     = new RelayCommand(AddSiteLayerCommandHandler);
            AddLinkLayerCommand                     = new RelayCommand(AddLinkLayerCommandHandler);
            AddOptimizationLinkLayerCommand         = new RelayCommand(AddOptimizationLinkLayerCommandHandler);
            AddShapeLayerCommand                    = new RelayCommand(AddShapeLayerCommandHandler);
            AddHIVPatientsDistributionLayerCommand  = new RelayCommand(AddHIVPatientsDistributionLayerCommandHandler);
            AddEquipmentUtilizationLayerCommand     = new RelayCommand(AddEquipmentUtilizationLayerCommandHandler);
            AddEQAPerformanceLayerCommand           = new RelayCommand(AddEQAPerformanceLayerCommandHandler);
            DeleteLayerCommand                      = new RelayCommand(DeleteLayerCommandHandler);
            RenameLayerCommand                      = new RelayCommand(RenameLayerCommandHandler);
            UpLayerCommand                          = new RelayCommand(UpLayerCommandHandler);
            DownLayerCommand                        = new RelayCommand(DownLayerCommandHandler);
            ExportToShpMapLayerCommand              = new RelayCommand(ExportToShpMapLayerCommandHandler);

            MapLayers = new ObservableCollection<IMapLayer>();
            LoadMapLayers();  
        }

        private void AddSiteLayerCommandHandler()
        {
            // GetNewName appends a number to the default name, so the first free name is for
            // example "Sites 1".
            AddMapLayer<SiteLayerViewModel>(defaultLayerName: "Sites");
        }

        private void AddLinkLayerCommandHandler()
        {
            AddMapLayer<CurrentNetworkMapLayerViewModel>("Current Referral Network");
        }

        private void AddOptimizationLinkLayerCommandHandler()
        {
            AddMapLayer<OptimizationNetworkMapLayerViewModel>("Optimization");
        }

        private void AddShapeLayerCommandHandler()
        {
            // Shape layers are appended at the bottom, while the other kinds are inserted at the
            // top; this matches CanMove, which keeps shape layers beneath non-shape layers.
            AddMapLayer<ShapeLayerViewModel>("Shape", addToEnd: true);
        }

        private void AddHIVPatientsDistributionLayerCommandHandler()
        {
            AddMapLayer<HIVPatientsDistributionLayerViewModel>("HIV Patients Distribution");
        }

        private void AddEquipmentUtilizationLayerCommandHandler()
        {
            AddMapLayer<EquipmentUtilizationLayerViewModel>("Equipment Utilization");
        }

        private void AddEQAPerformanceLayerCommandHandler()
        {
            AddMapLayer<EQAPerformanceLayerViewModel>("EQA Performance");
        }

        private void DeleteLayerCommandHandler()
        {
            if (_selectedLayer == null) return;

            // The layer's own Delete runs before it leaves the collection; the removal then fires
            // the Order renumbering. Afterwards the first remaining layer is selected, or null if
            // the list is empty.
            _selectedLayer.Delete();
            MapLayers.Remove(_selectedLayer);

            SelectedLayer = MapLayers.FirstOrDefault();
        }

        private void RenameLayerCommandHandler()
        {
            if (_selectedLayer == null) return;

            // AskAboutNewName keeps asking until the name is unique or the dialog is cancelled; a
            // null or blank answer leaves the name unchanged.
            string newName = AskAboutNewName(_selectedLayer.Name);
            if (string.IsNullOrWhiteSpace(newName)) return;

            _selectedLayer.Name = newName;
        }

        private void UpLayerCommandHandler()
        {
            if (_selectedLayer == null) return;

            // Up means toward index 0, which holds the highest Order; for the top layer the target
            // is -1 and Move ignores it.
            int index = MapLayers.IndexOf(_selectedLayer);
            Move(index, index - 1);
        }

        private void DownLayerCommandHandler()
        {
            if (_selectedLayer == null) return;

            int index = MapLayers.IndexOf(_selectedLayer);
            Move(index, index + 1);
        }

        private void ExportToShpMapLayerCommandHandler()
        {
            if (_selectedLayer == null) return;

            var dlg = new SaveFileDialog
            {
                Filter = "ESRI Shapefile (*.shp) |*.shp;",
                Title = "ESRI Shapefile",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
            };
            // ShowDialog returns a nullable bool, so only an explicit true goes on to export.
            if (dlg.ShowDialog() != true) return;

            _selectedLayer.Export(dlg.FileName);
        }

        public IMapLayer SelectedLayer                                                                          
        {
            get { return _selectedLayer; }
            set
            {
                _selectedLayer = value;
                RaisePropertyChanged(() => SelectedLayer);

                // Optimization, shape, HIV patient distribution, equipment utilization and EQA
                // performance layers cannot be exported. A null selection leaves the flag true.
                CanExecuteExportToShp = !(_selectedLayer is OptimizationNetworkMapLayerViewModel);
                CanExecuteExportToShp &= !(_selectedLayer is ShapeLayerViewModel);
                CanExecuteExportToShp &= !(_selectedLayer is HIVPatientsDistributionLayerViewModel);
                CanExecuteExportToShp &= !(_selectedLayer is EquipmentUtilizationLayerViewModel);
                CanExecuteExportToShp &= !(_selectedLayer is EQAPerformanceLayerViewModel);
                RaisePropertyChanged(() => CanExecuteExportToShp);
            }
        }

        public ObservableCollection<IMapLayer> MapLayers { get; private set; } 

        private void LoadMapLayers()
        {
            MapLayers.Clear();

            var layers = new List<IMapLayer>();
            var sites = SiteMapLayer.List();
            if (sites.Any())
            {
                // Every site layer is disabled and then only the first is enabled, so after
                // loading exactly one site layer is active.
                sites.ForEach(s => s.Layer.IsEnabled = false);
                sites.First().Layer.IsEnabled = true;
                sites.ForEach(s => layers.Add(new SiteLayerViewModel(s)));
            }

            CurrentNetworkMapLayer.List().ForEach(l => layers.Add(new CurrentNetworkMapLayerViewModel(l, true)));
            OptimizationNetworkMapLayer.List().ForEach(o => layers.Add(new OptimizationNetworkMapLayerViewModel(o, true)));
            ShapeMapLayer.List().ForEach(shape => layers.Add(new ShapeLayerViewModel(shape)));
            HIVPatientsDistributionMapLayer.List().ForEach(l => layers.Add(new HIVPatientsDistributionLayerViewModel(l)));
            EquipmentUtilizationMapLayer.List().ForEach(l => layers.Add(new EquipmentUtilizationLayerViewModel(l)));
            EQAPerformanceMapLayer.List().ForEach(l => layers.Add(new EQAPerformanceLayerViewModel(l)));

            // Sorting by descending Order puts the highest value first; stored orders 0, 2, 1 load
            // as 2, 1, 0.
            layers.OrderByDescending(m => m.Order).ToList().ForEach(m => MapLayers.Add(m));
            // The handler is attached only after the initial fill, so the adds above do not
            // trigger renumbering.
            MapLayers.CollectionChanged += UpdateOrderEventHandler;

            RaisePropertyChanged(() => MapLayers);
        }

        /// <summary>
        /// T needs a parameterless constructor; the name is the only thing set on the new layer
        /// here.
        /// </summary>
        private void AddMapLayer<T>(string defaultLayerName, bool addToEnd = false)
            where T : IMapLayer, new()
        {
            string newName = GetNewName(defaultLayerName);
            if (string.IsNullOrWhiteSpace(newName)) return;

            // The selection is set before the layer joins the collection, so the export flag is
            // already computed for it; adding it then fires the Order renumbering.
            SelectedLayer = new T 
                { 
                    Name = newName 
                };
            if (addToEnd) MapLayers.Add(SelectedLayer);
            else MapLayers.Insert(0, SelectedLayer);
        }

        /// <summary>
        /// Both indices must fall inside the collection, otherwise nothing moves; the Up and Down
        /// handlers pass only neighbouring indices.
        /// </summary>
        private void Move(int index1, int index2)
        {
            if (index1 < 0 || index1 >= MapLayers.Count) return;
            if (index2 < 0 || index2 >= MapLayers.Count) return;
            if (!CanMove(index1, index2)) return;

            // ObservableCollection.Move raises CollectionChanged, which renumbers Order for the
            // new positions.
            MapLayers.Move(index1, index2);
        }

        /// <summary>
        /// Example with [Site, Shape]: moving Site from 0 down to 1 hits the first rule and is
        /// refused, and moving Shape from 1 up to 0 hits the second, so a shape layer never rises
        /// above a non-shape neighbour.
        /// </summary>
        private bool CanMove(int index1, int index2)
        {
            var movedLayer = MapLayers[index1];
            var targetLayer = MapLayers[index2];

            if (targetLayer is IShapeLayer && !(movedLayer is IShapeLayer) && index1 < index2)
            {
                return false;
            }

            if (movedLayer is IShapeLayer && !(targetLayer is IShapeLayer) && index2 < index1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gives position j the Order Count-1-j, counting down from the top; with three layers the
        /// orders become 2, 1, 0. It writes only values that differ from the current ones.
        /// </summary>
        private void UpdateOrderEventHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            var i = MapLayers.Count;

            // Checking only to save time at the loading
            for (var j = 0; j < MapLayers.Count; j++)
            {
                if (MapLayers[j].Order == --i) continue;
                MapLayers[j].Order = i;
            }
        }

        /// <summary>
        /// Tries "name 1", "name 2" and so on, and returns the first candidate that
        /// MapLayer.ReadFirst finds no stored layer for; it checks the store, not the in-memory
        /// collection.
        /// </summary>
        private string GetNewName(string defaultName)
        {
            for (int i = 1; i < int.MaxValue; i++)
            {
                string name = string.Format("{0} {1}", defaultName, i);
                if (MapLayer.ReadFirst("Name = @Name", "@Name", name) == null) return name;
            }

            // An empty result makes AddMapLayer give up without adding anything.
            return string.Empty;
        }

        private string AskAboutNewName(string existingName = null, string rejectedName = null)
        {
            // The dialog is prefilled with the last rejected answer, otherwise the current name,
            // otherwise the untitled text.
            string newLayerName = rejectedName ?? existingName ?? StringResources.Untitled;
            var dialog = new InputDialog(
                title: StringResources.Map_SaveConfirmation, 
                question: StringResources.Map_EnterNewName, 
                defaultAnswer: newLayerName)
            {
                Owner = Core.UIHelper.GetActiveWindow(),
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
            };

            // A false dialog result counts as a cancel and returns null, which the rename handler
            // ignores.
            if (dialog.ShowDialog() == false) return null;
            newLayerName = dialog.Answer;

            // Keeping the existing name is allowed; any other name already used by a loaded layer
            // is rejected.
            if (newLayerName != existingName && MapLayers.Any(s => s.Name == newLayerName))
            {
                System.Windows.MessageBox.Show(Core.UIHelper.GetActiveWindow(), 
                    messageBoxText: StringResources.Map_LayerExists, 
                    caption: StringResources.Map_MapLayers, 
                    button: System.Windows.MessageBoxButton.OK);
                // Asks again, prefilling the rejected answer so it can be edited; this repeats
                // until the answer is unique or the dialog is cancelled.
                return AskAboutNewName(existingName, newLayerName);
            }

            return newLayerName;
        }
    }
}
