/*
 * Maps a named filter over a table to the Filter table, with its FilterColumn rows as the column
 * conditions, and lists the map layers of each kind that reference it by key.
 */
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities
{
    [MapTo("Filter")]
    public abstract class Filter : EntityBase<Filter>
    {
        public abstract string Name { get; set; }

        public abstract string TableName { get; set; }

        /// <summary>
        /// Columns gathers the FilterColumn rows whose FilterId equals this Id; FilterColumn.Filter
        /// is the reverse side of the same key.
        /// </summary>
        [OneToMany(ForeignKey = "FilterId", LocalKey = "Id")]
        public abstract CSList<FilterColumn> Columns { get; set; }

        #region Map Layer Links

        [OneToMany(ForeignKey = "FilterId", LocalKey = "Id")]
        public abstract CSList<CurrentNetworkMapLayer> CurrentNetworkMapLayers { get; set; }
        
        [OneToMany(ForeignKey = "FilterId", LocalKey = "Id")]
        public abstract CSList<OptimizationNetworkMapLayer> OptimizationNetworkMapLayers { get; set; }
        
        /// <summary>
        /// SiteMapLayer refers to filters through two keys, so one filter can appear in this list,
        /// the next one, or both, depending on which key a layer uses.
        /// </summary>
        [OneToMany(ForeignKey = "FilterId", LocalKey = "Id")]
        public abstract CSList<SiteMapLayer> SiteMapLayersByFilter { get; set; }
        
        [OneToMany(ForeignKey = "AdditionalFilterId", LocalKey = "Id")]
        public abstract CSList<SiteMapLayer> SiteMapLayersByAdditionalFilter { get; set; }

        #endregion
    }
}
