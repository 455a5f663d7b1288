/*
 * Shows equipment utilization per site for a chosen test type and network. The network is either
 * the current one or one produced by an optimization run. Changing either selection reloads the
 * sites from the utilization service. When an optimization network is selected, the overload that
 * takes the run's model is used.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.Services.Reporting;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;
using FenleZa.LabEQIP.Desktop.ViewModel.OutputReport;

namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels
{
  public class EquipmentUtilizationReportScreenViewModel : ScreenViewModelBase
  {
    private readonly ILayersRelatedDataProvider _dataProvider;
    private readonly IEquipmentUtilizationService _service;
    private TestType _selectedTestType;
    private INetworkTotals _selectedNetwork;

    public EquipmentUtilizationReportScreenViewModel()
    {
      _dataProvider = SimpleIoc.Default.GetInstance<ILayersRelatedDataProvider>();
      _service = SimpleIoc.Default.GetInstance<IEquipmentUtilizationService>();

      Title = StringResources.Screen_EquipmentUtilizationReport;

      var masterDataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();
      // The current network always comes first, followed by one entry per cached OptimizationRun,
      // so the initial selection below is the current network.
      Networks = new List<INetworkTotals> { new CurrentNetworkTotalsViewModel() };
      Networks.AddRange(masterDataCache.GetFor<OptimizationRun>().Select(r => new OptimizationNetworkTotalsViewModel(r)));

      // FirstOrDefault leaves the test type null when no test type has patients, and that null is
      // still passed to the service.
      _selectedTestType = TestTypes.FirstOrDefault();
      _selectedNetwork = Networks.FirstOrDefault();
      ReloadData();
    }

    public List<INetworkTotals> Networks { get; set; }
    public IList<TestType> TestTypes { get { return _dataProvider.TestTypesWithPatients; } }

    public string LegendTitle { get { return "Utilization"; } }
    public IList<LegendItem<EquipmentUtilizationReportCategory>> LegendItems { get { return _dataProvider.GetLegendItems<EquipmentUtilizationReportCategory>(); } }
    public EquipmentUtilizationReportSiteMarkerInfo[] Sites { get; private set; }
    public TestType SelectedTestType
    {
      get { return _selectedTestType; }
      set
      {
        _selectedTestType = value;
        RaisePropertyChanged(() => SelectedTestType);
        // Both setters reload even when the same value is assigned again.
        ReloadData();
      }
    }

    public INetworkTotals SelectedNetwork
    {
      get { return _selectedNetwork; }
      set
      {
        _selectedNetwork = value;
        RaisePropertyChanged(() => SelectedNetwork);
        ReloadData();
      }
    }

    private void ReloadData()
    {
      // With no network selected, Sites keeps its previous value and no notification is raised.
      if (_selectedNetwork == null)
        return;

      if (_selectedNetwork is CurrentNetworkTotalsViewModel)
        Sites = _service.GetSitesInfo(_selectedTestType);

      if (_selectedNetwork is OptimizationNetworkTotalsViewModel)
        Sites = _service.GetSitesInfo((_selectedNetwork as OptimizationNetworkTotalsViewModel).Model, _selectedTestType);

      // Sites is an auto-property, so its change has to be announced here. This also fires when
      // the network is of neither known type and Sites did not change.
      RaisePropertyChanged(() => Sites);
    }
  }
}
