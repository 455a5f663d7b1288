/*
 * Extends a MapLayer row, sharing its Id through the one-to-one mapping, with the single TestType
 * this equipment utilization layer refers to through TestTypeId.
 */
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities.MapLayers
{
	[MapTo("EquipmentUtilizationMapLayer")]
	public abstract class EquipmentUtilizationMapLayer : EntityBase<EquipmentUtilizationMapLayer>
	{
		[OneToOne(LocalKey = "Id", ForeignKey = "Id")]
		public abstract MapLayer Layer { get; set; }

		[ManyToOne(LocalKey = "TestTypeId", ForeignKey = "Id")]
		public abstract TestType TestType { get; set; }

        protected EquipmentUtilizationMapLayer()
		{
		}
	}
}
