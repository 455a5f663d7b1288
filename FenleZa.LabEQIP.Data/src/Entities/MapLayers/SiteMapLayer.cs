using Vici.CoolStorage;
namespace FenleZa.LabEQIP.Data.Entities.MapLayers
{
    /// <summary>
    /// Foreign keys MarkerId, TestTypeId, FacilityTypeId, FilterId and AdditionalFilterId are
    /// columns of this table, and each points at Id of the related table.
    /// </summary>
    [MapTo("SiteMapLayer")]
    public abstract class SiteMapLayer: EntityBase<SiteMapLayer>
    {
        //Reference to MapLayer 
        [OneToOne(LocalKey = "Id", ForeignKey = "Id")]
        public abstract MapLayer Layer
        {
            // This is the other end of MapLayer.SiteLayer. Both ends join on Id, so this row's Id
            // equals its MapLayer's Id.
            get;set;
        }

        //Diameter of marker
        public abstract double MarkerSize
        {
            get;
            set;
        }

        //Color of marker
        public abstract string MarkerColor
        {
            get;
            set;
        }

        //Type of marker
        [ManyToOne(LocalKey = "MarkerId", ForeignKey = "Id")]
        public abstract SiteLayerMarker Marker
        {
            get;
            set;
        }

        //Visibility of site names 
        public abstract bool ShowSiteNames
        {
            get;
            set;
        }

        //Test type of sites 
        [ManyToOne(LocalKey = "TestTypeId", ForeignKey = "Id")]
        public abstract TestType TestType
        {
            get;
            set;
        }

        //Facility type of sites
        [ManyToOne(LocalKey = "FacilityTypeId", ForeignKey = "Id")]
        public abstract FacilityType FacilityType
        {
            get;
            set;
        }

        //Links to primary filter entity
        [ManyToOne(LocalKey = "FilterId", ForeignKey = "Id")]
        public abstract Filter Filter
        {
            get;
            set;
        }

        //Links to secondary filter table
        public abstract string AdditionalFilterTable
        {
            get;
            set;
        }

        //Links to secondary filter entity
        [ManyToOne(LocalKey = "AdditionalFilterId", ForeignKey = "Id")]
        public abstract Filter AdditionalFilter
        {
            // Filter and AdditionalFilter both map to the Filter entity but are read through
            // separate columns.
            get;
            set;
        }
    }
}
