/*
 * Finds what two output report map layers have in common. Compare on two layers runs the list
 * overloads on each of their four lists and gathers the results in a NetworkLayerCompareResult,
 * which pairs each list with a fixed brush. Items are matched by site code rather than by
 * reference, and the items kept are those of the first layer, in its order.
 */
using System.Collections.Generic;
using System.Linq;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Desktop.Core;

namespace FenleZa.LabEQIP.Desktop.ViewModel.OutputReport {
  public static class NetworkLayerComparer {
    public static NetworkLayerCompareResult Compare(IOutputReportMapLayer layer1, IOutputReportMapLayer layer2) {
      return new NetworkLayerCompareResult {
        CommonLinkages = Compare(layer1.Linkages, layer2.Linkages),
        CommonSites = Compare(layer1.Sites, layer2.Sites),
        CommonTestSites = Compare(layer1.TestSites, layer2.TestSites),
        CommonUnassignedSites = Compare(layer1.UnassignedSites, layer2.UnassignedSites)
      };
    }

    public static IList<ISiteLinkage> Compare(IList<ISiteLinkage> linkages1, IList<ISiteLinkage> linkages2) {
      // Linkages match when both the site codes and the test site codes are equal; through ?., two
      // linkages without a test site also match. The matching items of the first list are then
      // deduplicated with SiteLinkageComparer.
      return linkages1.Where(l1 => linkages2.FirstOrDefault(l2 => l2.Site.Code == l1.Site.Code && l2.TestSite?.Code == l1.TestSite?.Code) != null)
                      .Distinct(new SiteLinkageComparer())
                      .ToList();
    }

    public static IList<ISite> Compare(IList<ISite> sites1, IList<ISite> sites2) {
      // Unlike the linkage overload, this one keeps duplicates from the first list.
      return sites1.Where(s1 => sites2.FirstOrDefault(s2 => s2.Code == s1.Code) != null)
                   .ToList();
    }
  }

  public class NetworkLayerCompareResult {
    /// <summary>
    /// The lists start empty, so a result built without Compare still exposes non-null lists.
    /// </summary>
    public NetworkLayerCompareResult() {
      CommonLinkages = new List<ISiteLinkage>();
      CommonSites = new List<ISite>();
      CommonTestSites = new List<ISite>();
      CommonUnassignedSites = new List<ISite>();
    }

    public IList<ISiteLinkage> CommonLinkages { get; set; }
    public System.Windows.Media.Brush NewLinkColor => System.Windows.Media.Brushes.Red;

    public IList<ISite> CommonSites { get; set; }
    public System.Windows.Media.Brush NewSiteColor => System.Windows.Media.Brushes.LightPink;

    public IList<ISite> CommonTestSites { get; set; }
    public System.Windows.Media.Brush NewTestSiteColor => System.Windows.Media.Brushes.Red;

    public IList<ISite> CommonUnassignedSites { get; set; }
    public System.Windows.Media.Brush NewUnassignedSiteColor => System.Windows.Media.Brushes.MediumVioletRed;
  }
}
