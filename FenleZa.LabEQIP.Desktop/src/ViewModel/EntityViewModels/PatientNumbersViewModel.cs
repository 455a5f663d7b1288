/*
 * Wraps a Site so its three patient numbers can be edited, with Id, Code and Name shown read-only.
 * Each setter writes to the site, then raises its own notification and HasErrors. Only the three
 * counts have public setters among this class's own properties, so BeginEdit and CancelEdit cover
 * just those.
 */
using System.Linq.Expressions;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels {
    public class PatientNumbersViewModel : EntityViewModelBase<Site> {

        public PatientNumbersViewModel() : this(null) { }

        /// <summary>
        /// The given Site is edited directly, so changes appear on that instance everywhere it is
        /// held.
        /// </summary>
        public PatientNumbersViewModel(Site model) : base(model) { }

        public long Id { get { return Model.Id; } }
        public string Code { get { return Model.Code; } }
        public string Name { get { return Model.Name; } }
        public double PatientsOnTreatment {
            get { return Model.PatientsOnTreatment; }
            set {
                Model.PatientsOnTreatment = value;
                RaisePropertyChanged(() => PatientsOnTreatment);
            }
        }
        public double PatientsOnPreTreatment {
            get { return Model.PatientsOnPreTreatment; }
            set {
                Model.PatientsOnPreTreatment = value;
                RaisePropertyChanged(() => PatientsOnPreTreatment);
            }
        }
        public double PregnantWomen {
            get { return Model.PregnantWomen; }
            set {
                Model.PregnantWomen = value;
                RaisePropertyChanged(() => PregnantWomen);
            }
        }

    }
}
