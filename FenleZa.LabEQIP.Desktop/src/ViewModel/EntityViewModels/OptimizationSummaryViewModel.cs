/*
 * Formats one OptimizationSummary for read-only display. Distances get two decimals, and
 * utilization and coverage also get a percent sign, using the current culture. For example,
 * 3.14159 shows as "3.14" and 87.5 as "87.50 %". Names, times, counts and the range pass through
 * unchanged.
 */
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels {
    public class OptimizationSummaryViewModel : EntityViewModelBase<OptimizationSummary> {
        public OptimizationSummaryViewModel() : this(null) {}

        public OptimizationSummaryViewModel(OptimizationSummary model) : base(model) {}

        public string OptimizationRunName { get { return Model.OptimizationRunName; } }
        public string TestType { get { return Model.TestType; } }
        public string TotalDistance { get { return string.Format("{0:0.00}", Model.TotalDistance); } }
        public string AverageDistance { get { return string.Format("{0:0.00}", Model.AverageDistance); } }
        public string TotalTime { get { return Model.TotalTime; } }
        public string AverageTime { get { return Model.AverageTime; } }
        public string TotalUtilization { get { return string.Format("{0:0.00} %", Model.TotalUtilization); } }
        public string AverageUtilization { get { return string.Format("{0:0.00} %", Model.AverageUtilization); } }
        public string Coverage { get { return string.Format("{0:0.00} %", Model.Coverage); } }
        public int UnassignedSites { get { return Model.UnassignedSites; } }
        public UtilizationRange UtilizationRange { get { return Model.UtilizationRange; } }
    }
}
