/*
 * Holds the marker style for one group of sites: a size, a colour string, a SiteLayerMarker shape
 * loaded through MarkerId, and whether site names are shown.
 */
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities.MapLayers
{
	[MapTo("NetworkSiteMapLayer")]
	public abstract class NetworkSiteMapLayer : EntityBase<NetworkSiteMapLayer>
	{
		public abstract double MarkerSize { get; set; }
		public abstract string MarkerColor { get; set; }

		[ManyToOne(LocalKey = "MarkerId", ForeignKey = "Id")]
		public abstract SiteLayerMarker Marker { get; set; }

		public abstract bool ShowSiteNames { get; set; }

		protected NetworkSiteMapLayer()
		{
		}
	}
}
