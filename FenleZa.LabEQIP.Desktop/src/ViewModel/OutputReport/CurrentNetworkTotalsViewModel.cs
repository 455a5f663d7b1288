/*
 * Builds the summary figures of the current referral network for the output report, optionally
 * narrowed to one test type. The constructor takes its services from the default SimpleIoc
 * container, keeps the cached site list and runs Calculate with no test type, so a new instance
 * already holds totals over all test types. Calculate takes distance, time and the unassigned
 * count from the referral linkages in the master data cache. It takes utilization and coverage
 * from the per-site figures of the utilization service, then raises change notifications for every
 * figure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Data.Entities.Settings;
using FenleZa.LabEQIP.Data.Validation.Converters;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.Services.Reporting;

namespace FenleZa.LabEQIP.Desktop.ViewModel.OutputReport {
  public class CurrentNetworkTotalsViewModel : ViewModelBase, INetworkTotals {
    private const string NameFieldTitle = "Current Referral Network";

    private readonly IMasterDataCache _masterDataCache;
    private readonly ICalculations _calculations;
    private readonly ISettingsManager _settingsManager;
    private readonly IEquipmentUtilizationService _equipmentUtilizationService;

    private readonly IList<Site> _sites;

    private double _minUtilization;
    private double _maxUtilization;
    private bool   _isTestSitesEmpty = true;

    public CurrentNetworkTotalsViewModel() {
      _masterDataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();
      _calculations = SimpleIoc.Default.GetInstance<ICalculations>();
      _settingsManager = SimpleIoc.Default.GetInstance<ISettingsManager>();
      _equipmentUtilizationService = SimpleIoc.Default.GetInstance<IEquipmentUtilizationService>();

      // The site list is read once and reused by each Calculate as the basis of both the
      // unassigned count and coverage.
      _sites = _masterDataCache.GetFor<Site>();

      Calculate(null);
    }

    public string Name                  => NameFieldTitle;
    public double TotalDistance         { get; set; }
    public double AverageDistance       { get; set; }
    public string TotalTime             { get; set; }
    public string AverageTime           { get; set; }
    public double TotalUtilization      { get; set; }
    public double AverageUtilization    { get; set; }
    public double Coverage              { get; set; }
    public int    UnassignedSites       { get; set; }
    public UtilizationRange UtilizationRange { get; set; }

    /// <summary>
    /// Passing null means all test types. Every figure is reset first so that a narrower filter, or
    /// a step below that is skipped, does not leave values from the previous call.
    /// </summary>
    public void Calculate(TestType testType) {
      TotalDistance = 0;
      AverageDistance = 0;
      TotalTime = String.Empty;
      AverageTime = String.Empty;
      TotalUtilization = 0;
      AverageUtilization = 0;
      Coverage = 0;
      UtilizationRange = new UtilizationRange();

      double circuity = _settingsManager.Optimization_CircuityFactor;
      // Under Miles the setting is in mph, while the distances are in km.
      double speed = OptimizationService.ConvertSpeedToKmPerHour(_settingsManager);

      IList<ReferralLinkage> linkages = _masterDataCache.GetFor<ReferralLinkage>()
                                            .Where(l => testType == null || l.TestType.Equals(testType))
                                            .ToList();
      EquipmentUtilizationReportSiteMarkerInfo[] displayData = _equipmentUtilizationService.GetSitesInfo(testType);

      // A site counts as unassigned when no linkage of the filtered set starts at it, so with a
      // test type chosen, sites linked only under other types count too.
      UnassignedSites = _sites.Count(s => linkages.FirstOrDefault(l => l.Site.Equals(s))==null);

      long totalTime = 0;
      foreach (ReferralLinkage linkage in linkages) {
        double dist = _calculations.GetDistance(linkage.Site, linkage.TestSiteModel, circuity);
        TotalDistance += dist;
        // Time per linkage comes from that linkage's own distance and the converted speed, and is
        // summed as a whole number before being turned into text.
        totalTime += _calculations.GetTime(dist, speed);
      }
      TotalTime = TimeSpanConverter.ConvertToString(totalTime);

      if (linkages.Count>0) {
        AverageDistance = TotalDistance / linkages.Count;
        // This is integer division: a total of 10 over 3 linkages gives 3, with the remainder
        // dropped. With no linkages both averages keep their reset values of 0 and empty text.
        AverageTime = TimeSpanConverter.ConvertToString(totalTime/linkages.Count);
      }

      double totalMaxThroughput = displayData.Select(ts => ts.TotalMaxThroughput).DefaultIfEmpty().Sum();
      // Utilization is pooled load over pooled capacity, not a mean of per-site ratios: loads of
      // 30 and 20 against capacities of 100 and 100 give 50 / 200 * 100 = 25. A zero capacity sum,
      // including the case of no sites, gives 0 instead of dividing.
      if (totalMaxThroughput.Equals(0))
        TotalUtilization = 0;
      else
        TotalUtilization = displayData.Select(ts => ts.CurrentLoad).DefaultIfEmpty().Sum() / totalMaxThroughput * 100.0;

      // DefaultIfEmpty lets the average yield 0 when there are no sites, where Average on an empty
      // sequence would throw.
      AverageUtilization = displayData.Select(ts => ts.Utilization).DefaultIfEmpty().Average();

      // With no sites the range stays at its reset value of 0 - 0.
      if (displayData.Any()) {
        var min = displayData.Select(ts => ts.Utilization).Min();
        var max = displayData.Select(ts => ts.Utilization).Max();
        UtilizationRange = new UtilizationRange {Min = min, Max = max};
        _isTestSitesEmpty = false;
      }

      int sitesCount = _sites.Count;
      if (sitesCount == 0)
        Coverage = 0;
      else
        Coverage = displayData.SelectMany(ts => ts.AssignedSites).Distinct().Count() / (double) sitesCount * 100;

      // The figures are plain auto-properties, so bindings see new values only through these
      // notifications, which are raised once all figures are computed.
      RaisePropertyChanged(() => TotalDistance      );
      RaisePropertyChanged(() => AverageDistance    );
      RaisePropertyChanged(() => TotalTime          );
      RaisePropertyChanged(() => AverageTime        );
      RaisePropertyChanged(() => TotalUtilization   );
      RaisePropertyChanged(() => AverageUtilization );
      RaisePropertyChanged(() => Coverage            );
      RaisePropertyChanged(() => UnassignedSites    );
      RaisePropertyChanged(() => UtilizationRange   );
    }
  }
}
