/*
 * Extends a MapLayer row, keyed by the same Id, with a patient type and a marker colour string,
 * both kept as plain columns of the HivPatientsDistributionMapLayer table.
 */
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities.MapLayers
{
	[MapTo("HivPatientsDistributionMapLayer")]
	public abstract class HIVPatientsDistributionMapLayer : EntityBase<HIVPatientsDistributionMapLayer>
	{
		[OneToOne(LocalKey = "Id", ForeignKey = "Id")]
		public abstract MapLayer Layer { get; set; }

		public abstract PatientsType PatientsType { get; set; }
		public abstract string MarkerColor { get; set; }

        protected HIVPatientsDistributionMapLayer()
		{
		}
	}
}
