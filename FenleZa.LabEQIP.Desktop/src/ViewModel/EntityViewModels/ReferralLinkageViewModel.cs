/*
 * Wraps a ReferralLinkage, which links a site to a test site for one test type, for binding; each
 * setter writes the model, then raises a change notification.
 */
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Interfaces;

namespace FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels
{
    public class ReferralLinkageViewModel : EntityViewModelBase<ReferralLinkage>
    {
        public ReferralLinkageViewModel() : this(null) { }

        public ReferralLinkageViewModel(ReferralLinkage model) : base(model) { }

        public Site SiteModel
        {
            // The getter reads Model.SiteModel while the setter assigns Model.Site, and the
            // notification makes views re-read through SiteModel.
            get { return Model.SiteModel; }
            set
            {
                Model.Site = value;
                RaisePropertyChanged(() => SiteModel);
            }
        }

        public Site TestSiteModel
        {
            // Same split as SiteModel: the getter reads TestSiteModel and the setter assigns
            // TestSite.
            get { return Model.TestSiteModel; }
            set
            {
                Model.TestSite = value;
                RaisePropertyChanged(() => TestSiteModel);
            }
        }

        public TestType TestType
        {
            get { return Model.TestType; }
            set
            {
                Model.TestType = value;
                RaisePropertyChanged(() => TestType);
            }
        }
    }
}
