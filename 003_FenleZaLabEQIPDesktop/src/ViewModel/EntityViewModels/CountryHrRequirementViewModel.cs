using System.Linq.Expressions;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels {
    /// <summary>
    /// Edits staffing needs per facility level.
    /// </summary>
    public class CountryHrRequirementViewModel : EntityViewModelBase<CountryHrRequirement> {

        public CountryHrRequirementViewModel() : base(null) { }

        public CountryHrRequirementViewModel(CountryHrRequirement model) : base(model) { }

        public int Id { get { return Model.Id; } }

        public FacilityLevel FacilityLevel {
            get { return Model.FacilityLevel; }
            // Only FacilityLevel raises change notification, and with it HasErrors. The staff
            // counts write through to the model with no notification, so the view and HasErrors do
            // not refresh when they change.
            set {
                Model.FacilityLevel = value;
                RaisePropertyChanged(() => FacilityLevel);
            }
        }

        /// <summary>
        /// Each staff count below is a plain pass-through to the entity field of the same name.
        /// </summary>
        public int PhlebotomistHealthCareAuxiliary {
            get { return Model.PhlebotomistHealthCareAuxiliary; }
            set { Model.PhlebotomistHealthCareAuxiliary = value; }
        }

        public int LabAssistant {
            get { return Model.LabAssistant; }
            set { Model.LabAssistant = value; }
        }

        public int LabTechnician {
            get { return Model.LabTechnician; }
            set { Model.LabTechnician = value; }
        }

        public int LabScientist {
            get { return Model.LabScientist; }
            set { Model.LabScientist = value; }
        }

        public int LabQA {
            get { return Model.LabQA; }
            set { Model.LabQA = value; }
        }

        public int LabSafety {
            get { return Model.LabSafety; }
            set { Model.LabSafety = value; }
        }

        public int LabLogisticsManager {
            get { return Model.LabLogisticsManager; }
            set { Model.LabLogisticsManager = value; }
        }

        public int Pathologist {
            get { return Model.Pathologist; }
            set { Model.Pathologist = value; }
        }

        public int Consultant {
            get { return Model.Consultant; }
            set { Model.Consultant = value; }
        }
    }
}
