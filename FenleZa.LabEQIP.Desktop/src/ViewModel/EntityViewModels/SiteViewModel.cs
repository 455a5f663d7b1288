/*
 * Exposes each editable field of one Site entity as a bindable property for editing. Every getter
 * reads the Model held by the base class, and every setter assigns to that same Model and then
 * raises a change notification naming the property. Nothing is validated, converted or buffered
 * here, so the entity shows each edit as soon as a setter returns. The only shared state is that
 * Model, and each property touches just its own field on it.
 */
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels
{
    /// <summary>
    /// Editable view of a Site. Each setter writes straight to the entity and raises change
    /// notification.
    /// </summary>
    public class SiteViewModel : EntityViewModelBase<Site>
    {
        /// <summary>
        /// Chains with a null model, so the base creates a new unsaved Site.
        /// </summary>
        public SiteViewModel() : this(null) { }

        /// <summary>
        /// The given Site becomes the Model that every getter and setter below reads and writes
        /// through the base class.
        /// </summary>
        public SiteViewModel(Site model) : base(model) { }

        /// <summary>
        /// Read-only, because the key comes from storage.
        /// </summary>
        public long Id
        {
            get { return Model.Id; }
        }

        public string Name
        {
            get { return Model.Name; }
            set
            {
                // The entity is updated before the notification is raised, so a listener that
                // reads Name in its handler already sees the new value.
                Model.Name = value;
                // The lambda names the property through an expression rather than a string, so the
                // compiler checks it and a rename of the property carries over to the
                // notification.
                RaisePropertyChanged(() => Name);
            }
        }

        public string Code
        {
			get { return Model.Code; }
			set
			{
				// No check for blank, null or duplicate codes is made here, so any string is
				// stored as given.
				Model.Code = value;
				RaisePropertyChanged(() => Code);
			}
        }

        public string Address
        {
			get { return Model.Address; }
			set
			{
                // The old value is not compared with the new one, so assigning the same address
                // still raises a notification.
                Model.Address = value;
                RaisePropertyChanged(() => Address);
			}
        }

        public string City
        {
			get { return Model.City; }
			set
			{
                Model.City = value;
                RaisePropertyChanged(() => City);
			}
        }

        public string AdministrativeDistrict
        {
            get { return Model.AdministrativeDistrict; }
            set
            {
                Model.AdministrativeDistrict = value;
                RaisePropertyChanged(() => AdministrativeDistrict);
            }
        }

        public string AdministrativeRegion
        {
			get { return Model.AdministrativeRegion; }
			set
			{
                Model.AdministrativeRegion = value;
                RaisePropertyChanged(() => AdministrativeRegion);
			}
        }

        public string AdministrativeZone
        {
			get { return Model.AdministrativeZone; }
			set
			{
                Model.AdministrativeZone = value;
                RaisePropertyChanged(() => AdministrativeZone);
			}
        }

        public FacilityType FacilityType
        {
			get { return Model.FacilityType; }
			set
			{
                // The value is stored as given, with no check that the type fits the chosen
                // FacilityLevel.
                Model.FacilityType = value;
                RaisePropertyChanged(() => FacilityType);
			}
        }

        public FacilityLevel FacilityLevel
        {
			get { return Model.FacilityLevel; }
			set
			{
                Model.FacilityLevel = value;
                RaisePropertyChanged(() => FacilityLevel);
			}
        }

        /// <summary>
        /// Latitude and Longitude are nullable so a site can exist without a location. Distance and
        /// time code returns 0 for a site that is not geocoded.
        /// </summary>
        public double? Latitude
        {
			get { return Model.Latitude; }
			set
			{
                // Latitude and Longitude are set by separate calls, each raising its own
                // notification, so a listener can see one coordinate changed before the other.
                Model.Latitude = value;
                RaisePropertyChanged(() => Latitude);
			}
        }

        public double? Longitude
        {
			get { return Model.Longitude; }
			set
			{
                // A value outside the usual degree range is not rejected here, and the distance
                // code later converts whatever is stored to radians.
                Model.Longitude = value;
                RaisePropertyChanged(() => Longitude);
			}
        }

        /// <summary>
        /// The staffing fields from here to Consultant are plain integer counts, with no lower
        /// bound enforced here.
        /// </summary>
        public int PhlebotomistHealthCareAuxiliary
        {
			get { return Model.PhlebotomistHealthCareAuxiliary; }
			set
			{
                Model.PhlebotomistHealthCareAuxiliary = value;
                RaisePropertyChanged(() => PhlebotomistHealthCareAuxiliary);
			}
        }

        public int LabAssistant
        {
			get { return Model.LabAssistant; }
			set
			{
                Model.LabAssistant = value;
                RaisePropertyChanged(() => LabAssistant);
			}
        }

        public int LabTechnician
        {
			get { return Model.LabTechnician; }
			set
			{
                Model.LabTechnician = value;
                RaisePropertyChanged(() => LabTechnician);
			}
        }

        public int LabScientist
        {
			get { return Model.LabScientist; }
			set
			{
                Model.LabScientist = value;
                RaisePropertyChanged(() => LabScientist);
			}
        }

        public int LabQA
        {
			get { return Model.LabQA; }
			set
			{
                Model.LabQA = value;
                RaisePropertyChanged(() => LabQA);
			}
        }

        public int LabSafety
        {
			get { return Model.LabSafety; }
			set
			{
                Model.LabSafety = value;
                RaisePropertyChanged(() => LabSafety);
			}
        }

        public int LabLogisticsManager
        {
			get { return Model.LabLogisticsManager; }
			set
			{
                Model.LabLogisticsManager = value;
                RaisePropertyChanged(() => LabLogisticsManager);
			}
        }

        public int Pathologist
        {
			get { return Model.Pathologist; }
			set
			{
                Model.Pathologist = value;
                RaisePropertyChanged(() => Pathologist);
			}
        }

        public int Consultant
        {
			get { return Model.Consultant; }
			set
			{
                // Consultant raises its own notification like the other staffing counts, so a
                // bound view that shows a total must listen to each of these properties.
                Model.Consultant = value;
                RaisePropertyChanged(() => Consultant);
			}
        }


        /// <summary>
        /// Free text, with no format imposed here.
        /// </summary>
        public string Accreditation
        {
			get { return Model.Accreditation; }
			set
			{
                // The text is written to the entity unchanged, with no trimming or case change.
                Model.Accreditation = value;
                RaisePropertyChanged(() => Accreditation);
			}
        }

        /// <summary>
        /// The three notes fields are free text with no length rule applied here.
        /// </summary>
        public string Notes1
        {
			get { return Model.Notes1; }
			set
			{
                Model.Notes1 = value;
				RaisePropertyChanged(() => Notes1);
			}
        }
        public string Notes2
        {
			get { return Model.Notes2; }
			set
			{
                Model.Notes2 = value;
				RaisePropertyChanged(() => Notes2);
			}
        }
        public string Notes3
        {
			get { return Model.Notes3; }
			set
			{
                // Notes3 follows the same write-then-notify order as every other setter, so the
                // entity already holds the new text when the notification goes out.
                Model.Notes3 = value;
				RaisePropertyChanged(() => Notes3);
			}
        }
	}
}
