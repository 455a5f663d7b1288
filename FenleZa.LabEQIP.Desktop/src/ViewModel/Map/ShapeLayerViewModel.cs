/*
 * Wraps a stored shapefile map layer for data binding and keeps its file path, line and fill
 * styling, enabled state, order and name in step with the persisted record. Style setters write
 * into the model and raise change notifications. ModelUpdatedEventHandler listens for those
 * notifications and saves the model for a fixed list of property names. Choosing a file through
 * BrowseCommand sets ShapeFilePath and then LoadRelatedEntities, which rebuilds the Shapes
 * collection from the file. A read failure sets IsShapeFileIncorrect instead of throwing.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.Services.ShpService;
using FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using Microsoft.Win32;
using Vici.CoolStorage;

#endregion

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map
{
    public class ShapeLayerViewModel : EntityViewModelBase<ShapeMapLayer>, IShapeLayer
    {
        private readonly ILayersRelatedDataProvider _dataProvider;
        private readonly ShpImport _shpImport;
        public const string Title = "ESRI Shapefile";
        public const string Filter = "ESRI Shapefile (*.shp) |*.shp;";
        /// <summary>
        /// Backing field for IsShapeFileIncorrect. LoadRelatedEntities clears it before each load
        /// and sets it when the load throws. It is not stored in the model.
        /// </summary>
        private bool _isShapeFileIncorrect;
        public ICommand BrowseCommand { get; private set; }

        /// <summary>
        /// The save handler is attached before the first load. Shapes is created before
        /// LoadRelatedEntities runs, because that method clears and fills it.
        /// </summary>
        public ShapeLayerViewModel(ShapeMapLayer model) : base(model)
        {
            _dataProvider = SimpleIoc.Default.GetInstance<ILayersRelatedDataProvider>();
            _shpImport = new ShpImport();
            BrowseCommand = new RelayCommand(BrowseCommandHandler);
            PropertyChanged += ModelUpdatedEventHandler;
            Shapes = new ObservableCollection<FigureShape>();
            LoadRelatedEntities();
        }

        /// <summary>
        /// The save handler is already attached by the chained constructor. Each default below
        /// raises a property name from its save list, so the model is saved once per assignment.
        /// </summary>
        public ShapeLayerViewModel() : this(null)
        {
            Layer = MapLayer.New();
            ShapeFilePath = string.Empty;
            LineThickness = 2;
            LineColor = Brushes.BlueViolet;
            FillColor = Brushes.LightPink;
            FillOpacity = 0.5;
            Order = 0;
        }

        public bool IsEnabled
        {
            get { return Layer.IsEnabled; }
            set
            {
                Layer.IsEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        public long Order
        {
            get { return Layer.Order; }
            set
            {
                Layer.Order = value;
                RaisePropertyChanged(() => Order);
            }
        }

        public string Name
        {
            get { return Layer.Name; }
            set
            {
                Layer.Name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// Deletes the layer-specific record first and then the shared MapLayer record it points
        /// to.
        /// </summary>
        public void Delete()
        {
            Model.Delete();
            Model.Layer.Delete();
        }

        /// <summary>
        /// Copies the .shp, .shx and .dbf components next to each other under the target name.
        /// ChangeExtension makes any extension on filePath irrelevant, so "out\roads.txt" yields
        /// out\roads.shp, .shx and .dbf. File.Copy throws if a destination file already exists.
        /// </summary>
        public void Export(string filePath)
        {
            File.Copy(Path.ChangeExtension(ShapeFilePath, ".shp"), Path.ChangeExtension(filePath, ".shp"));
            File.Copy(Path.ChangeExtension(ShapeFilePath, ".shx"), Path.ChangeExtension(filePath, ".shx"));
            File.Copy(Path.ChangeExtension(ShapeFilePath, ".dbf"), Path.ChangeExtension(filePath, ".dbf"));
        }

        public long Id
        {
            get { return Model.Id; }
        }

        public MapLayer Layer
        {
            get
            {  return Model.Layer;  }
            set
            {
                Model.Layer = value;
                RaisePropertyChanged(() => Layer);
            }
        }

        public string ShapeFilePath
        {
            get
            {
                return Model.ShapeFilePath;
            }
            set
            {
                Model.ShapeFilePath = value;
                RaisePropertyChanged(() => ShapeFilePath);
                RaisePropertyChanged(() => IsShapeFileExistOrEmpty);
            }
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

        /// <summary>
        /// The model stores the color as a string. The getter returns the brush from MarkerColors
        /// whose ToString matches it, or null when the string is blank or no listed brush matches.
        /// </summary>
        public Brush LineColor
        {
            get
            {
                return !string.IsNullOrWhiteSpace(Model.LineColor) ? MarkerColors.FirstOrDefault(c => c.ToString() == Model.LineColor) : null;
            }
            set
            {
                // A null brush is stored as an empty string, which the getter turns back into
                // null.
                Model.LineColor = value == null ? string.Empty : value.ToString();
                RaisePropertyChanged(() => LineColor);
            }
        }

        public Brush FillColor
        {
            get
            {
                return !string.IsNullOrWhiteSpace(Model.FillColor) ? MarkerColors.FirstOrDefault(c => c.ToString() == Model.FillColor) : null;
            }
            set
            {
                Model.FillColor = value == null ? string.Empty : value.ToString();
                RaisePropertyChanged(() => FillColor);
            }
        }

        public double FillOpacity
        {
            get { return Model.FillOpacity; }
            set
            {
                Model.FillOpacity = value;
                RaisePropertyChanged(() => FillOpacity);
            }
        }

        /// <summary>
        /// True when no path is set or the file is present on disk. Only the ShapeFilePath setter
        /// raises a change for it.
        /// </summary>
        public bool IsShapeFileExistOrEmpty
        {
            get
            {
                return string.IsNullOrWhiteSpace(ShapeFilePath) || File.Exists(ShapeFilePath);
            }
        }

        public bool IsShapeFileIncorrect
        {
            get { return _isShapeFileIncorrect; }
            set 
            {
                _isShapeFileIncorrect = value;
                RaisePropertyChanged(() => IsShapeFileIncorrect);
            }
        }

        public ObservableCollection<FigureShape> Shapes { get; private set; }

        /// <summary>
        /// This list comes from the shared data provider and is the lookup table for both LineColor
        /// and FillColor.
        /// </summary>
        public List<SolidColorBrush> MarkerColors { get { return _dataProvider.MarkerColors; } } 
        public List<double> LineThicknesses { get { return _dataProvider.LineThicknesses; } }

        #region private methods
        /// <summary>
        /// The names must match the property names raised above. If a property is renamed without
        /// updating this list, its changes stop being saved. IsShapeFileExistOrEmpty,
        /// IsShapeFileIncorrect and Shapes are not listed, so they never cause a save.
        /// </summary>
        protected void ModelUpdatedEventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsEnabled" ||
                e.PropertyName == "Order" ||
                e.PropertyName == "Name" ||
                e.PropertyName == "ShapeFilePath" ||
                e.PropertyName == "LineThickness" ||
                e.PropertyName == "LineColor" ||
                e.PropertyName == "FillColor" ||
                e.PropertyName == "FillOpacity")
            {
                Model.Save();
            }
        }

        private void BrowseCommandHandler()
        {
            var openFileDialog =  new OpenFileDialog
                {
                    Filter = Filter,
                    Title = Title,
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                };

            bool? result = openFileDialog.ShowDialog();
            // A cancelled or closed dialog returns false or null, and the current file and shapes
            // stay as they are.
            if (result != true) return;

            // Setting the path saves the model through the change handler before the shapes are
            // reloaded.
            ShapeFilePath = openFileDialog.FileName;
            LoadRelatedEntities();
        }

        /// <summary>
        /// Resets the error flag and empties Shapes before loading, so a failed load leaves an
        /// empty collection. A null or empty result also leaves it empty.
        /// </summary>
        public void LoadRelatedEntities()
        {
            try
            {
                IsShapeFileIncorrect = false;
                Shapes.Clear();
                var shapes = _shpImport.LoadShapeFile(ShapeFilePath);
                if (shapes != null && shapes.Count > 0)
                {
                    shapes.ForEach(s => Shapes.Add(s));
                }
            }
            catch (Exception ex)
            {
                // The message combines the path with the exception text. The flag is set
                // afterwards so the view can mark the file as unreadable.
                MessageBox.Show(UIHelper.GetActiveWindow(), 
                                string.Format(StringResources.Shapefile_ReadingError, ShapeFilePath, ex.Message));
                IsShapeFileIncorrect = true;
            }
            finally
            {
                // Raised in every case, so the view refreshes even after an error.
                RaisePropertyChanged(() => Shapes);
            }
        }
        #endregion
    }
}
