/*
 * CoolStorage entity for the MapLayer table, holding each layer's name, visibility and display
 * order. CoolStorage supplies the abstract properties at runtime. The one-to-one properties reach
 * the type-specific layer tables through the same Id as this row.
 */
using Vici.CoolStorage;
namespace FenleZa.LabEQIP.Data.Entities.MapLayers
{
    /// <summary>
    /// MapTo binds this class to the MapLayer table.
    /// </summary>
    [MapTo("MapLayer")]
    public abstract class MapLayer: EntityBase<MapLayer>
    {
        //Name of layer
        public abstract string Name
        {
            get;
            set;
        }

        //Visibility of layer
        public abstract bool IsEnabled
        {
            get;
            set;
        }

        //Display order of layer
        public abstract long Order
        {
            get;
            set;
        }

        /// <summary>
        /// LocalKey and ForeignKey are both Id. The related SiteMapLayer row is the one whose
        /// primary key equals this layer's Id, and each one-to-one property below joins the same
        /// way.
        /// </summary>
        [OneToOne(LocalKey = "Id", ForeignKey = "Id")]
        public abstract SiteMapLayer SiteLayer
        {
            get;
            set;
        }

        [OneToOne(LocalKey = "Id", ForeignKey = "Id")]
        public abstract CurrentNetworkMapLayer CurrentNetworkMapLayer
        {
            get;
            set;
        }

        [OneToOne(LocalKey = "Id", ForeignKey = "Id")]
        public abstract OptimizationNetworkMapLayer OptimizationNetworkLayer
        {
            get;
            set;
        }

        [OneToOne(LocalKey = "Id", ForeignKey = "Id")]
        public abstract ShapeMapLayer ShapeLayer
        {
            get;
            set;
        }

        [OneToOne(LocalKey = "Id", ForeignKey = "Id")]
        public abstract HIVPatientsDistributionMapLayer HivPatientsDistributionMapLayer
        {
            get;
            set;
        }

        [OneToOne(LocalKey = "Id", ForeignKey = "Id")]
        public abstract EquipmentUtilizationMapLayer EquipmentUtilizationMapLayer
        {
            get;
            set;
        }

        [OneToOne(LocalKey = "Id", ForeignKey = "Id")]
        public abstract EQAPerformanceMapLayer EQAPerformanceMapLayer
        {
            get;
            set;
        }
    }
}
