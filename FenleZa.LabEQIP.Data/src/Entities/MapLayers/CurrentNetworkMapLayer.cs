/*
 * Stores the settings of one current-network map layer as a row of the CurrentNetworkMapLayer
 * table. The row shares its Id with a MapLayer row, has its own styling rows for links, sites,
 * test sites and unassigned sites, and also refers to a Filter and a TestType.
 */
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities.MapLayers
{
	[MapTo("CurrentNetworkMapLayer")]
	public abstract class CurrentNetworkMapLayer : EntityBase<CurrentNetworkMapLayer>
	{
		[OneToOne(LocalKey = "Id", ForeignKey = "Id")]
		public abstract MapLayer Layer { get; set; }

		[ManyToOne(LocalKey = "LinkLayerId", ForeignKey = "Id")]
		public abstract NetworkLinkMapLayer LinkLayer { get; set; }

		/// <summary>
		/// SiteLayer, TestSiteLayer and UnassignedSiteLayer all point into the NetworkSiteMapLayer
		/// table through separate key columns, so each group can be styled on its own.
		/// </summary>
		[ManyToOne(LocalKey = "SiteLayerId", ForeignKey = "Id")]
		public abstract NetworkSiteMapLayer SiteLayer { get; set; }

		[ManyToOne(LocalKey = "TestSiteLayerId", ForeignKey = "Id")]
		public abstract NetworkSiteMapLayer TestSiteLayer { get; set; }

		[ManyToOne(LocalKey = "UnassignedSiteLayerId", ForeignKey = "Id")]
		public abstract NetworkSiteMapLayer UnassignedSiteLayer { get; set; }

		[ManyToOne(LocalKey = "FilterId", ForeignKey = "Id")]
		public abstract Filter Filter { get; set; }

		[ManyToOne(LocalKey = "TestTypeId", ForeignKey = "Id")]
		public abstract TestType TestType { get; set; }

        protected CurrentNetworkMapLayer()
		{
		}
	}
}
