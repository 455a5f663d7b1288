/*
 * Feeds the current-network link layer. The linkages passed in are cast to ISiteLinkage and
 * deduplicated with SiteLinkageComparer, then a change notification is raised for Linkages.
 */
using System.Collections;
using System.Linq;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Desktop.Core;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map
{
    public class CurrentNetworkLinkLayerViewModel : OptimizationNetworkLinkLayerViewModel
    {
        public CurrentNetworkLinkLayerViewModel(NetworkLinkMapLayer model)
            : base(model) { }

        public override void LoadRelatedEntities(IEnumerable linkages)
        {
            // Cast throws if any element is not an ISiteLinkage. SiteLinkageComparer decides which
            // linkages count as duplicates.
            Linkages = linkages.Cast<ISiteLinkage>().Distinct(new SiteLinkageComparer()).ToList();
            RaisePropertyChanged(() => Linkages);
        }
    }
}
