/*
 * Shows a map report of EQA performance per site for one chosen test type. The constructor fetches
 * its services from the SimpleIoc container, picks the first cached test type and loads sites
 * through ReloadData. Each loaded site gets two commands. They open the charts screen on the HR
 * chart or the site-performance chart for that site and the current test type.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.Services.Reporting;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;

namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels
{
  public class EQAPerformanceReportScreenViewModel : ScreenViewModelBase
  {
    private readonly IScreenViewModelManager _screenViewModelManager;
    private readonly IMasterDataCache _masterDataCache;
    private readonly ILayersRelatedDataProvider _dataProvider;
    private readonly IEQAPerformanceService _service;

    private TestType _selectedTestType;
    private EQAPerformanceReportSiteMarkerInfo[] _sites;

    public EQAPerformanceReportScreenViewModel()
    {
      _screenViewModelManager = SimpleIoc.Default.GetInstance<IScreenViewModelManager>();
      _masterDataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();
      _dataProvider = SimpleIoc.Default.GetInstance<ILayersRelatedDataProvider>();
      _service = SimpleIoc.Default.GetInstance<IEQAPerformanceService>();

      Title = StringResources.Screen_EQAPerformanceReport;

      // First throws if the cache holds no test types, so at least one must exist before this
      // screen is created.
      _selectedTestType = TestTypes.First();
      ReloadData();
    }

    public TestType SelectedTestType
    {
      get { return _selectedTestType; }
      set
      {
        // Null and the current value are ignored, so a reload happens only on a real change. No
        // notification is raised for this property itself, only for Sites through ReloadData.
        if (value != null && !value.Equals(_selectedTestType))
        {
          _selectedTestType = value;
          ReloadData();
        }
      }
    }

    public EQAPerformanceReportSiteMarkerInfo[] Sites
    {
      get { return _sites; }
      private set
      {
        _sites = value;
        RaisePropertyChanged(() => Sites);
      }
    }

    public IEnumerable<TestType> TestTypes
    {
      get { return _masterDataCache.GetFor<TestType>(); }
    }

    public string LegendTitle
    {
      get { return "Eqa Results"; }
    }

    public IList<LegendItem<EQAPerformanceReportPassCategory>> LegendItems
    {
      get { return _dataProvider.GetLegendItems<EQAPerformanceReportPassCategory>(); }
    }

    private void ReloadData()
    {
      var sites = _service.GetSitesInfo(SelectedTestType);

      // Commands are attached before Sites is assigned, so the view never receives sites without
      // handlers.
      foreach (var site in sites)
      {
        site.PerformanceOverTimeCommand = new ParameterizedRelayCommand<object>(PerformanceOverTimeCommandHandler);
        site.HrStatisticsCommand = new ParameterizedRelayCommand<object>(HrStatisticsCommandHandler);
      }

      Sites = sites;
    }

    private void HrStatisticsCommandHandler(object sender)
    {
      // The command parameter must be a Site; anything else, including null, does nothing.
      var site = sender as Site;
      if (site == null) return;

      // Arguments go in the order that ChartsScreenViewModel.Initialize reads them: chart type,
      // site, test type.
      _screenViewModelManager.CreateViewModel<ChartsScreenViewModel>(ChartTypes.HrResources, site, _selectedTestType);
    }

    private void PerformanceOverTimeCommandHandler(object sender)
    {
      var site = sender as Site;
      if (site == null) return;

      _screenViewModelManager.CreateViewModel<ChartsScreenViewModel>(ChartTypes.SiteEqaPerformance, site, _selectedTestType);
    }
  }
}
