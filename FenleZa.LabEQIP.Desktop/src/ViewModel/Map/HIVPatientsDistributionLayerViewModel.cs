/*
 * Presents a stored HIV patients distribution map layer. Name, order and visibility pass to its
 * MapLayer, while the patients type and marker color are stored on the layer entity. The marker
 * color is saved as the brush's string form and mapped back to one of the data provider's
 * MarkerColors when read. SitesInfo is filled from IHIVPatientsDistributionService for the current
 * patients type and fetched again when the type or the color changes. PatientsTypeListItem pairs a
 * PatientsType with a display title for the selection list.
 */
using System;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Desktop.Services.Reporting;
using FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;
using Vici.CoolStorage;
using System.ComponentModel;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map
{
    public class HIVPatientsDistributionLayerViewModel : EntityViewModelBase<HIVPatientsDistributionMapLayer>, IHIVPatientsDistributionLayer
    {
        private readonly ILayersRelatedDataProvider _dataProvider;
        private readonly IHIVPatientsDistributionService _service;

        #region Constructors

        public HIVPatientsDistributionLayerViewModel(HIVPatientsDistributionMapLayer model)
            : base(model)
        {
            _dataProvider = SimpleIoc.Default.GetInstance<ILayersRelatedDataProvider>();
            _service = SimpleIoc.Default.GetInstance<IHIVPatientsDistributionService>();
            // This first load runs before the handler is attached, so it does not save.
            ReloadData();
            PropertyChanged += ModelUpdatedEventHandler;
        }

        /// <summary>
        /// For a new layer, each assignment goes through the handler and saves. The color comes
        /// from GetUniqueColor and the patients type from the first list item, and both assignments
        /// trigger a reload. First throws on an empty PatientsTypes list.
        /// </summary>
        public HIVPatientsDistributionLayerViewModel()
            : this(null)
        {
            Layer = CSObject<MapLayer>.New();
            MarkerColor = _dataProvider.GetUniqueColor();
            PatientsType = PatientsTypes.First().PatientsType;
        }

        #endregion

        #region Properties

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

        public void Delete()
        {
            Model.Delete();
            Model.Layer.Delete();
        }

        public void Export(string filePath)
        {
        }

        public long Id
        {
            get { return Model.Id; }
        }

        public MapLayer Layer
        {
            get { return Model.Layer; }
            set
            {
                Model.Layer = value;
                RaisePropertyChanged(() => Layer);
            }
        }

        public SolidColorBrush MarkerColor
        {
            // Matches the stored text against each brush's ToString. For example, a stored
            // "#FFFF0000" returns the red brush in MarkerColors. A blank value, or a color missing
            // from that list, yields null.
            get { return !String.IsNullOrWhiteSpace(Model.MarkerColor) ? MarkerColors.FirstOrDefault(c => c.ToString() == Model.MarkerColor) : null; }
            set
            {
                // A null brush is stored as an empty string, which the getter reads back as null.
                Model.MarkerColor = (value == null) ? string.Empty : value.ToString();
                RaisePropertyChanged(() => MarkerColor);
            }
        }

        public PatientsType PatientsType
        {
            get { return Model.PatientsType; }
            set
            {
                Model.PatientsType = value;
                RaisePropertyChanged(() => PatientsType);
            }
        }

        public HIVPatientReportSiteMarkerInfo[] SitesInfo { get; private set; }

        public List<PatientsTypeListItem> PatientsTypes
        {
            get { return _dataProvider.PatientsTypes; }
        }

        public List<SolidColorBrush> MarkerColors
        {
            get { return _dataProvider.MarkerColors; }
        }

        #endregion

        protected void ModelUpdatedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HasErrors" || e.PropertyName == "HasChanges")
                return;
            Model.Save();
            // A color change also reloads the markers, even though the service call takes only
            // PatientsType.
            if (e.PropertyName == "MarkerColor" || e.PropertyName == "PatientsType")
                ReloadData();
        }

        private void ReloadData()
        {
            SitesInfo = _service.GetSitesInfo(PatientsType);
            RaisePropertyChanged(() => SitesInfo);
        }
    }

    /// <summary>
    /// Serves as the item type of PatientsTypes; the parameterless layer constructor takes the
    /// first item's value.
    /// </summary>
    public class PatientsTypeListItem
    {
        public PatientsType PatientsType { get; set; }
        public string Title { get; set; }

        public PatientsTypeListItem(PatientsType patientsType, string title)
        {
            PatientsType = patientsType;
            Title = title;
        }
    }
}
