/*
 * Builds the current network's site layer from the given linkages. A site is kept only when it
 * links to a non-null test site other than itself, and each site appears once.
 */
using System.Collections;
using System.Linq;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Data.Entities.MapLayers;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map
{
    public class CurrentNetworkSiteLayerViewModel : OptimizationNetworkSiteLayerViewModel
    {
        public CurrentNetworkSiteLayerViewModel(NetworkSiteMapLayer model)
            : base(model)
        {
        }

        public override void LoadRelatedEntities(IEnumerable linkages)
        {
            // Without ToList, Linkages stays a lazy cast and re-reads the source each time it is
            // enumerated.
            Linkages = linkages.Cast<ISiteLinkage>();
            //Site cannot be test site for another site
            Sites = Linkages.Where(o => !o.Site.Equals(o.TestSite))
                       .Where(o => o.TestSite != null)
                       .Select(o => o.Site)
                       .Distinct()
                       .ToList();
            RaisePropertyChanged(() => Sites);
        }
    }
}
