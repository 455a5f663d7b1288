/*
 * Extends a MapLayer row, sharing its Id through the one-to-one mapping, with the single TestType
 * this EQA performance layer refers to through TestTypeId.
 */
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities.MapLayers
{
	[MapTo("EqaPerformanceMapLayer")]
	public abstract class EQAPerformanceMapLayer : EntityBase<EQAPerformanceMapLayer>
	{
		[OneToOne(LocalKey = "Id", ForeignKey = "Id")]
		public abstract MapLayer Layer { get; set; }

		[ManyToOne(LocalKey = "TestTypeId", ForeignKey = "Id")]
		public abstract TestType TestType { get; set; }

        protected EQAPerformanceMapLayer()
		{
		}
	}
}
