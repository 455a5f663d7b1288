/*
 * Finds the sites that appear in none of the current links or test-site entries. The full site
 * list is fetched from the master data cache once, at construction. The two-argument
 * LoadRelatedEntities then drops every id found as a linkage site, a linkage test site or a
 * test-site entry.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Desktop.Services;
using GalaSoft.MvvmLight.Ioc;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map
{
    class CurrentNetworkUnassignedSiteLayerViewModel : OptimizationNetworkSiteLayerViewModel                                                        
    {
        private readonly IList<Site> _sites;

        public CurrentNetworkUnassignedSiteLayerViewModel(NetworkSiteMapLayer model)
            : base(model)
        {
            _sites = SimpleIoc.Default.GetInstance<IMasterDataCache>().GetFor<Site>();
        }

        public void LoadRelatedEntities(IEnumerable linkages, IEnumerable<TestSitesInfo> testSitesInfos)
        {
            Linkages = linkages.Cast<ISiteLinkage>();
            var linkageSiteIds = Linkages.Select(item => item.Site.Id).ToList();
            // A linkage without a TestSite adds no test site id.
            var linkageTestSiteIds = Linkages.Where(item => item.TestSite != null).Select(item => item.TestSite.Id).ToList();
            var testSitesInfoIds = testSitesInfos.Select(item => item.Site.Id).ToList();
            // Ids are compared, not objects. For example, with sites 1, 2, 3 and 4, a linkage from
            // 1 to test site 2 and a test-site entry for 3, only site 4 remains.
            Sites = _sites.Where(s => !linkageSiteIds.Contains(s.Id) && !linkageTestSiteIds.Contains(s.Id) &&
                !testSitesInfoIds.Contains(s.Id))
                .Distinct()
                .ToList()
                ;
            RaisePropertyChanged(() => Sites);
        }

        /// <summary>
        /// A call with linkages alone changes nothing; Sites is set only through the two-argument
        /// overload.
        /// </summary>
        public override void LoadRelatedEntities(IEnumerable linkages)
        {
            
        }
    }
}
