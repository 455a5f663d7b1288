/*
 * Fills the current referral network map layer from the master data cache, filtered by the layer's
 * TestType. The constructor captures the linkages and sites once. LoadRelatedEntities then splits
 * them into linkages, referring sites, test sites and unassigned sites, and raises change
 * notifications for the four lists.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.Services;

namespace FenleZa.LabEQIP.Desktop.ViewModel.OutputReport {
  public class OutputReportCurrentNetworkMapLayerViewModel : OutputReportNetworkMapLayerViewModelBase {
    private readonly IEnumerable<ReferralLinkage> _referralLinkages;
    private readonly IList<Site> _sites;

    public OutputReportCurrentNetworkMapLayerViewModel() {
      IMasterDataCache masterCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();

      _referralLinkages = masterCache.GetFor<ReferralLinkage>();
      _sites = masterCache.GetFor<Site>();
    }

    protected override void LoadRelatedEntities() {
      List<ReferralLinkage> filteredLinkages = _referralLinkages
                                                  .Where(o => TestType == null || o.TestType.Equals(TestType))
                                                  .ToList();

      // Test sites come only from the chosen test type. With no test type, TestSites is empty and
      // no site is kept out of the unassigned set for being a test site.
      List<TestSitesInfo> testSitesInfos = TestType != null ? TestType.TestSitesInfos.ToList() : new List<TestSitesInfo>();

      Linkages = filteredLinkages.Distinct(new SiteLinkageComparer()).ToList();
      // Referring sites leave out linkages whose site is its own test site, as well as linkages
      // without a test site.
      Sites = filteredLinkages.Where(o => !o.Site.Equals(o.TestSite)).Where(o => o.TestSite != null).Select<ReferralLinkage, ISite>(o => o.Site).Distinct().ToList();
      TestSites = testSitesInfos.Select<TestSitesInfo, ISite>(t => t.Site).Distinct().ToList();
      // A site is unassigned when it is neither end of any filtered linkage and is not a test site
      // of the chosen type.
      UnassignedSites = _sites.Where(s => filteredLinkages.FirstOrDefault(l => l.Site.Equals(s) || s.Equals(l.TestSite)) == null && 
        testSitesInfos.FirstOrDefault(t => t.Site.Equals(s)) == null).Distinct().Select<Site, ISite>(s => s).ToList();

      RaisePropertyChanged(() => Linkages       );
      RaisePropertyChanged(() => Sites          );
      RaisePropertyChanged(() => TestSites      );
      RaisePropertyChanged(() => UnassignedSites);
    }
  }
}
