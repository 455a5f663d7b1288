/*
 * Shows the stored totals of one optimization run in the same shape as the current network totals.
 * Calculate reads the first OptimizationSummary of the run, narrowed by test type name when one is
 * given. It copies that summary's figures and derives the utilization range from the run's test
 * site records. The constructor calls it with no test type, so a new instance starts with a
 * summary that is not narrowed by test type.
 */
using System.Linq;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.ViewModel.OutputReport {
  public class OptimizationNetworkTotalsViewModel : EntityViewModelBase<OptimizationRun>, INetworkTotals {
    private double _minUtilization;
    private double _maxUtilization;
    private bool   _isTestSitesEmpty = true;

    public OptimizationNetworkTotalsViewModel(OptimizationRun run) : base(run) {
      Calculate(null);
    }

    public string Name                  => Model.Name;
    public double TotalDistance         { get; set; }
    public double AverageDistance       { get; set; }
    public string TotalTime             { get; set; }
    public string AverageTime           { get; set; }
    public double TotalUtilization      { get; set; }
    public double AverageUtilization    { get; set; }
    public double Coverage              { get; set; }
    public int    UnassignedSites       { get; set; }
    public UtilizationRange UtilizationRange { get; set; }

    public void Calculate(TestType testType) {
      // With a null test type the @TestType parameter is null, so the condition accepts a summary
      // of any test type and ReadFirst returns whichever one comes first.
      OptimizationSummary summary = OptimizationSummary.ReadFirst("OptimizationRun = @OptimizationRun AND (@TestType is null or TestType = @TestType)", new CSParameter("@OptimizationRun", Model), new CSParameter("@TestType", testType?.Name));
      // Without a matching summary no property is set, so values from an earlier call stay, yet
      // the notifications below are still raised.
      if (summary != null) {
        TotalDistance = summary.TotalDistance;
        AverageDistance = summary.AverageDistance;
        TotalTime = summary.TotalTime;
        AverageTime = summary.AverageTime;
        TotalUtilization = summary.TotalUtilization;
        AverageUtilization = summary.AverageUtilization;
        Coverage = summary.Coverage;
        UnassignedSites = summary.UnassignedSites;

        OptimizationRun optimizationRun = summary.OptimizationRun;
        // The range is taken from the run's test sites of the chosen test type, or all of them
        // without one, as the other totals follow the filter.
        var utilizations = optimizationRun.OptimizationTestSitesInfos.Where(s => testType == null || s.TestType == testType.Name).Select(s => s.Utilization);
        // DefaultIfEmpty makes both bounds 0 when no test site record matches, where Min and Max
        // on an empty sequence would throw.
        var min = utilizations.DefaultIfEmpty().Min();
        var max = utilizations.DefaultIfEmpty().Max();
        UtilizationRange = new UtilizationRange {Min = min, Max = max};
      }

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
