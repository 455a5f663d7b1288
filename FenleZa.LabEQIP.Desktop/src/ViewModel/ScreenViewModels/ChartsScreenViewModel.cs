/*
 * Hosts the chart screen, holding five chart view models and two tab indices that the view binds
 * to choose which chart is shown. The parameterless constructor builds every chart view model. The
 * three-argument constructor and Initialize then push a site and test type into the
 * site-performance and HR charts, and select the tab for the requested chart type through ShowTab.
 */
using FenleZa.LabEQIP.Common;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.Services.Reporting;
using FenleZa.LabEQIP.Desktop.ViewModel.Charts;
using FenleZa.LabEQIP.Desktop.ViewModel.Charts.BarCharts;
using System.Linq;

namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels
{
  public class ChartsScreenViewModel : ScreenViewModelBase
  {
    /// <summary>
    /// Index of the outer tab as ShowTab sets it: 0 is the summary group, 1 the period EQA chart
    /// and 2 the site EQA chart.
    /// </summary>
    private int _selectedMainTabIndex;
    /// <summary>
    /// Index of the inner tab within the summary group; ShowTab sets it only when it also sets the
    /// outer index to 0.
    /// </summary>
    private int _selectedSummaryTabIndex;

    public SiteEqaPerformanceChartViewModel SiteEqaPerformanceChartViewModel { get; set; }
    public PeriodEqaPerfomananceChartViewModel PeriodEqaPerfomananceChartViewModel { get; set; }
    public PeriodEqaPerfomananceChartViewModel EqaSummaryChartViewModel { get; set; }
    public TestSitesDistributionChartViewModel TestSitesDistributionChartViewModel { get; set; }
    public HrResourcesChartViewModel HrResourcesChartViewModel { get; set; }

    public int SelectedMainTabIndex
    {
      get { return _selectedMainTabIndex; }
      set
      {
        _selectedMainTabIndex = value; 
        RaisePropertyChanged(() => SelectedMainTabIndex);
      }
    }

    public int SelectedSummaryTabIndex
    {
      get { return _selectedSummaryTabIndex; }
      set
      {
        _selectedSummaryTabIndex = value;
        RaisePropertyChanged(() => SelectedSummaryTabIndex);
      }
    }

    public ChartsScreenViewModel()
    {
      Title = StringResources.Chart_Title;

      Height = 600;
      Width = 1100;

      SiteEqaPerformanceChartViewModel = new SiteEqaPerformanceChartViewModel();
      PeriodEqaPerfomananceChartViewModel = new PeriodEqaPerfomananceChartViewModel();
      
      EqaSummaryChartViewModel = new PeriodEqaPerfomananceChartViewModel();

      TestSitesDistributionChartViewModel = new TestSitesDistributionChartViewModel();
      HrResourcesChartViewModel = new HrResourcesChartViewModel();
    }

    /// <summary>
    /// Chains to the parameterless constructor first, so the chart view models exist before
    /// Initialize assigns their selected site and test type.
    /// </summary>
    public ChartsScreenViewModel(ChartTypes chartType, Site site, TestType testType) : this()
    {
      Initialize(chartType, site, testType);
    }

    public override void Initialize(params object[] viewModelConstructorParams)
    {
      // Any argument count other than three leaves the screen unchanged.
      if (viewModelConstructorParams.Count() != 3) return;

      // Arguments are read by position as chart type, site and test type; a value of another type
      // makes its cast throw.
      var chartType = (ChartTypes) viewModelConstructorParams[0];
      var site = (Site) viewModelConstructorParams[1];
      var testType = (TestType) viewModelConstructorParams[2];

      SiteEqaPerformanceChartViewModel.SelectedSite = site;
      SiteEqaPerformanceChartViewModel.SelectedTestType = testType;

      HrResourcesChartViewModel.SelectedSite = site;

      ShowTab(chartType);
    }

    public void ShowTab(ChartTypes chartType)
    {
      // For example, HrResources selects outer tab 0 and inner tab 2. The period and site cases
      // set only the outer index, so the inner index keeps its last value, and a chart type with
      // no case changes nothing.
      switch (chartType)
      {
        case ChartTypes.EqaSummary:
          SelectedMainTabIndex = 0;
          SelectedSummaryTabIndex = 0;
          break;
        case ChartTypes.TestSitesDistribution:
          SelectedMainTabIndex = 0;
          SelectedSummaryTabIndex = 1;
          break;
        case ChartTypes.HrResources:
          SelectedMainTabIndex = 0;
          SelectedSummaryTabIndex = 2;
          break;
        case ChartTypes.PeriodEqaPerfomanance:
          SelectedMainTabIndex = 1;
          break;
        case ChartTypes.SiteEqaPerformance:
          SelectedMainTabIndex = 2;
          break;
      }
    }
  }
}
