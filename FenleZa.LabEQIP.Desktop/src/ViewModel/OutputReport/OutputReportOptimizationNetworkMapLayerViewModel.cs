/*
 * Builds the network map layer for one optimization run. Setting the run or the test type filters
 * the run's results to that type's name, or keeps all of them when TestType is null. It then
 * splits the results into links, linked sites, test sites and unassigned sites, and raises a
 * notification for each list.
 */
using System.Linq;
using GalaSoft.MvvmLight;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Desktop.Core;

namespace FenleZa.LabEQIP.Desktop.ViewModel.OutputReport {
    public class OutputReportOptimizationNetworkMapLayerViewModel : OutputReportNetworkMapLayerViewModelBase {
        private OptimizationRun _optimizationRun;

        public OptimizationRun OptimizationRun {
            get { return _optimizationRun; }
            set {
                _optimizationRun = value;
                LoadRelatedEntities();
            }
        }

        protected override void LoadRelatedEntities() {
            // Without a run, the earlier lists are left as they were.
            if (_optimizationRun == null) return;
            // This is a deferred query, so each of the four lists below runs it again over the
            // results.
            var data = _optimizationRun.Results.Where(o => TestType == null || o.TestType.Equals(TestType.Name));

            // A result whose site equals its own test site is neither a link nor a linked site.
            // Duplicate links are merged by SiteLinkageComparer, and duplicate sites by default
            // equality.
            Linkages = data.Where(o => !o.Site.Equals(o.TestSite)).Where(o => o.TestSite != null).Distinct(new SiteLinkageComparer()).ToList();
            Sites = data.Where(o => !o.Site.Equals(o.TestSite)).Where(o => o.TestSite != null).Select(o => o.Site).Distinct().ToList();
            TestSites = data.Where(ol=>ol.TestSite!=null).Select(o => o.TestSite).Distinct().ToList();
            // A result with no test site marks its site as unassigned.
            UnassignedSites = data.Where(ol=>ol.TestSite==null).Select(o => o.Site).Distinct().ToList();

            RaisePropertyChanged(() => Linkages);
            RaisePropertyChanged(() => Sites);
            RaisePropertyChanged(() => TestSites);
            RaisePropertyChanged(() => UnassignedSites);
        }
    }
}
