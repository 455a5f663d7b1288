/*
 * Stores one optimization-network map layer in the same shape as CurrentNetworkMapLayer. It shares
 * its Id with a MapLayer row, has separate styling rows for links, sites, test sites and
 * unassigned sites, and refers to a Filter and to the OptimizationRun it belongs to.
 */
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities.MapLayers
{
	[MapTo("OptimizationNetworkMapLayer")]
	public abstract class OptimizationNetworkMapLayer : EntityBase<OptimizationNetworkMapLayer>
	{
		[OneToOne(LocalKey = "Id", ForeignKey = "Id")]
		public abstract MapLayer Layer { get; set; }

		[ManyToOne(LocalKey = "LinkLayerId", ForeignKey = "Id")]
		public abstract NetworkLinkMapLayer LinkLayer { get; set; }

		[ManyToOne(LocalKey = "SiteLayerId", ForeignKey = "Id")]
		public abstract NetworkSiteMapLayer SiteLayer { get; set; }

		[ManyToOne(LocalKey = "TestSiteLayerId", ForeignKey = "Id")]
		public abstract NetworkSiteMapLayer TestSiteLayer { get; set; }

		[ManyToOne(LocalKey = "UnassignedSiteLayerId", ForeignKey = "Id")]
		public abstract NetworkSiteMapLayer UnassignedSiteLayer { get; set; }

		[ManyToOne(LocalKey = "FilterId", ForeignKey = "Id")]
		public abstract Filter Filter { get; set; }

		[ManyToOne(LocalKey = "OptimizationRunId", ForeignKey = "Id")]
		public abstract OptimizationRun OptimizationRun { get; set; }

		/// <summary>
		/// Unlike CurrentNetworkMapLayer, the test type here is a plain string column, not a
		/// foreign key to a TestType row, so no join ties it to an existing test type.
		/// </summary>
		public abstract string TestType { get; set; }

        protected OptimizationNetworkMapLayer()
		{
		}
	}
}
