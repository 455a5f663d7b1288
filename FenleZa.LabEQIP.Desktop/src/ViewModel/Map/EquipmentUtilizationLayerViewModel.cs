/*
 * Presents a stored equipment utilization map layer: name, order and visibility pass through to
 * the linked MapLayer, and the selected test type is kept on the layer entity. SitesInfo holds the
 * site markers that IEquipmentUtilizationService returns for that test type, and it is fetched
 * again whenever TestType changes. Every other property notification except HasErrors and
 * HasChanges saves the entity at once. The test type choices come from the data provider's
 * TestTypesWithPatients list rather than from a master data cache.
 */
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Desktop.Services.Reporting;
using FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;
using Vici.CoolStorage;
using System.ComponentModel;
using FenleZa.LabEQIP.Desktop.Services.ShpService;
using System.Collections.Generic;
using System.Linq;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map
{
    public class EquipmentUtilizationLayerViewModel : EntityViewModelBase<EquipmentUtilizationMapLayer>, IEquipmentUtilizationLayer
    {
        private readonly ILayersRelatedDataProvider _dataProvider;
        private readonly IEquipmentUtilizationService _service;

        #region Constructors

        public EquipmentUtilizationLayerViewModel(EquipmentUtilizationMapLayer model)
            : base(model)
        {
            _dataProvider = SimpleIoc.Default.GetInstance<ILayersRelatedDataProvider>();
            _service = SimpleIoc.Default.GetInstance<IEquipmentUtilizationService>();
            // The data loads before the handler is attached, so the initial SitesInfo notification
            // does not save.
            ReloadData();
            PropertyChanged += ModelUpdatedEventHandler;
        }

        /// <summary>
        /// Setting Layer and then TestType goes through the handler. Both assignments save the new
        /// entity, and TestType also loads the markers. First throws when no test type has
        /// patients.
        /// </summary>
        public EquipmentUtilizationLayerViewModel()
            : this(null)
        {
            Layer = CSObject<MapLayer>.New();
            TestType = TestTypes.First();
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
            // Deletes the layer entity first, then the MapLayer it points to.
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

        public TestType TestType
        {
            get { return Model.TestType; }
            set
            {
                Model.TestType = value;
                RaisePropertyChanged(() => TestType);
            }
        }

        public EquipmentUtilizationReportSiteMarkerInfo[] SitesInfo { get; private set; }

        public List<TestType> TestTypes
        {
            get { return _dataProvider.TestTypesWithPatients; }
        }

        public string LegendTitle
        {
            get { return "Utilization"; }
        }

        public List<LegendItem<EquipmentUtilizationReportCategory>> LegendItems
        {
            get { return _dataProvider.GetLegendItems<EquipmentUtilizationReportCategory>(); }
        }

        #endregion

        protected void ModelUpdatedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // Skips the base class's state flags. Any other change saves the entity, including the
            // SitesInfo notification that ReloadData raises.
            if (e.PropertyName == "HasErrors" || e.PropertyName == "HasChanges")
                return;
            Model.Save();
            if (e.PropertyName == "TestType")
                ReloadData();
        }

        private void ReloadData()
        {
            // No commands are attached here, so the markers are used as the service returns them.
            SitesInfo = _service.GetSitesInfo(TestType);
            RaisePropertyChanged(() => SitesInfo);
        }
    }
}
