/*
 * Presents one CountryHrRequirement entity as an editable grid row made of a facility level and
 * nine staff counts, each read from and written straight to Model. Every setter writes the entity
 * first and then raises change notification through the expression form. The base class turns that
 * notification into a string notification plus HasErrors. Snapshot and restore on edit cancel go
 * through these same public setters.
 */
using System.Linq.Expressions;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels {
    /// <summary>
    /// Edits staffing needs per facility level.
    /// </summary>
    public class CountryHrRequirementViewModel : EntityViewModelBase<CountryHrRequirement> {

        /// <summary>
        /// Passing null makes the base create a new unsaved entity, so the getters below never see
        /// a null Model.
        /// </summary>
        public CountryHrRequirementViewModel() : base(null) { }

        /// <summary>
        /// The setters below change this given entity directly.
        /// </summary>
        public CountryHrRequirementViewModel(CountryHrRequirement model) : base(model) { }

        /// <summary>
        /// Id has no setter, so BeginEdit leaves it out of its snapshot and CancelEdit never resets
        /// it.
        /// </summary>
        public int Id { get { return Model.Id; } }

        public FacilityLevel FacilityLevel {
            get { return Model.FacilityLevel; }
            // Each property raises change notification, and with it HasErrors.
            set {
                // The entity is written before notifying, so HasErrors, read during the
                // notification, reflects the new value.
                Model.FacilityLevel = value;
                RaisePropertyChanged(() => FacilityLevel);
            }
        }

        /// <summary>
        /// Each staff count below writes through to the entity field of the same name.
        /// </summary>
        public int PhlebotomistHealthCareAuxiliary {
            get { return Model.PhlebotomistHealthCareAuxiliary; }
            // Any int is accepted here, including zero or negative values, and this view model
            // makes no range check.
            set { Model.PhlebotomistHealthCareAuxiliary = value; RaisePropertyChanged(() => PhlebotomistHealthCareAuxiliary); }
        }

        public int LabAssistant {
            get { return Model.LabAssistant; }
            set { Model.LabAssistant = value; RaisePropertyChanged(() => LabAssistant); }
        }

        public int LabTechnician {
            get { return Model.LabTechnician; }
            set { Model.LabTechnician = value; RaisePropertyChanged(() => LabTechnician); }
        }

        public int LabScientist {
            get { return Model.LabScientist; }
            set { Model.LabScientist = value; RaisePropertyChanged(() => LabScientist); }
        }

        public int LabQA {
            get { return Model.LabQA; }
            set { Model.LabQA = value; RaisePropertyChanged(() => LabQA); }
        }

        public int LabSafety {
            get { return Model.LabSafety; }
            set { Model.LabSafety = value; RaisePropertyChanged(() => LabSafety); }
        }

        public int LabLogisticsManager {
            get { return Model.LabLogisticsManager; }
            set { Model.LabLogisticsManager = value; RaisePropertyChanged(() => LabLogisticsManager); }
        }

        public int Pathologist {
            get { return Model.Pathologist; }
            set { Model.Pathologist = value; RaisePropertyChanged(() => Pathologist); }
        }

        public int Consultant {
            get { return Model.Consultant; }
            set { Model.Consultant = value; RaisePropertyChanged(() => Consultant); }
        }
    }
}
