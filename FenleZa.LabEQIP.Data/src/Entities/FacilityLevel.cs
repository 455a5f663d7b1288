/*
 * Maps a facility level, identified by Name, to the FacilityLevel table and exposes the Site and
 * CountryHrRequirement rows that point at it through FacilityLevelId.
 */
using FluentValidation.Attributes;
using FenleZa.LabEQIP.Data.Entities.Attributes;
using FenleZa.LabEQIP.Data.Validation;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities
{
    [MapTo("FacilityLevel")]
    [Validator(typeof(FacilityLevelValidator))]
    [ImportKey("Name")]
    public abstract class FacilityLevel : EntityBase<FacilityLevel>
    {
        public abstract string Name { get; set; }

        [OneToMany(LocalKey = "Id", ForeignKey = "FacilityLevelId")]
        public abstract CSList<Site> Sites { get; set; }

        [OneToMany(LocalKey = "Id", ForeignKey = "FacilityLevelId")]
        public abstract CSList<CountryHrRequirement> CountryHrRequirements { get; set; }

        protected FacilityLevel()
        {
            Name = string.Empty;
        }

        /// <summary>
        /// Returns Name, which the constructor starts as empty rather than null, so formatting
        /// never yields null for a new object.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
