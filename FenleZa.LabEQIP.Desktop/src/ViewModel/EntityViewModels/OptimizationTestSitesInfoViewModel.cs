/*
 * Flattens an OptimizationTestSitesInfo for read-only display. It reads the run's name and
 * timestamp and the test site's fields through the entity's references.
 */
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels {
    public class OptimizationTestSitesInfoViewModel : EntityViewModelBase<OptimizationTestSitesInfo> {

        public OptimizationTestSitesInfoViewModel() : base(null) { }
        public OptimizationTestSitesInfoViewModel(OptimizationTestSitesInfo model) : base(model) { }

        public string RunName { get { return Model.OptimizationRun.Name; }}

        public System.DateTime RunTimestamp { get { return Model.OptimizationRun.Timestamp; } }

        public OptimizationSite TestSite { get { return Model.TestSite; }}
        /// <summary>
        /// These site getters need Model.TestSite to be set, and RunName and RunTimestamp need
        /// Model.OptimizationRun.
        /// </summary>
        public string TestSiteName { get { return TestSite.Name; } }
        public string TestSiteCode { get { return TestSite.Code; } }
        public double? TestSiteLatitude { get { return TestSite.Latitude; } }
        public double? TestSiteLongitude { get { return TestSite.Longitude; } }

        public string TestType { get { return Model.TestType; } }
        /// <summary>
        /// The value is not scaled, so 0.5 shows as "0.50 %".
        /// </summary>
        public string Utilization { get { return string.Format("{0:0.00} %", Model.Utilization); } }
    }
}
