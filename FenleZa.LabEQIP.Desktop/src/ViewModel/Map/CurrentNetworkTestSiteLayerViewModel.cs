/*
 * Fills the test-site layer with the distinct Site of each TestSitesInfo passed in. It applies no
 * filtering of its own, so the layer shows every site it is handed.
 */
using System.Collections;
using System.Linq;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.MapLayers;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map
{
    public class CurrentNetworkTestSiteLayerViewModel : OptimizationNetworkSiteLayerViewModel
    {
        public CurrentNetworkTestSiteLayerViewModel(NetworkSiteMapLayer model)
            : base(model)
        {
        }

        public override void LoadRelatedEntities(IEnumerable testSitesInfos)
        {
            Sites = testSitesInfos.Cast<TestSitesInfo>().Select(t => t.Site).Distinct().ToList();
            RaisePropertyChanged(() => Sites);
        }
    }
}
