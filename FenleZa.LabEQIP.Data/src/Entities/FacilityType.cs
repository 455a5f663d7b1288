/*
 * Maps a facility type, identified by Name, to the FacilityType table and exposes the Site and
 * SiteMapLayer rows that reference it through FacilityTypeId.
 */
using FluentValidation.Attributes;
using FenleZa.LabEQIP.Data.Entities.Attributes;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Data.Validation;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities
{
    [MapTo("FacilityType")]
    [Validator(typeof(FacilityTypeValidator))]
    [ImportKey("Name")]
    public abstract class FacilityType : EntityBase<FacilityType>
    {
        public abstract string Name { get; set; }

        [OneToMany(LocalKey = "Id", ForeignKey = "FacilityTypeId")]
        public abstract CSList<Site> Sites { get; set; }
        
        [OneToMany(LocalKey = "Id", ForeignKey = "FacilityTypeId")]
        public abstract CSList<SiteMapLayer> SiteMapLayers { get; set; }

        protected FacilityType()
        {
            Name = string.Empty;
        }

        /// <summary>
        /// Returns Name; the constructor starts it as empty rather than null, so formatting a new
        /// instance gives an empty string.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
