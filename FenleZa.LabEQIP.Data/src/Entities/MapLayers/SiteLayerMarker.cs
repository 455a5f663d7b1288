/*
 * Holds a marker shape as a geometry path string; SiteLayers lists every SiteMapLayer row whose
 * MarkerId column equals this marker's Id.
 */
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities.MapLayers
{
	[MapTo("SiteLayerMarker")]
	public abstract class SiteLayerMarker : EntityBase<SiteLayerMarker>
	{
		public abstract string GeometryPath { get; set; }

		[OneToMany(LocalKey = "Id", ForeignKey = "MarkerId")]
		public abstract CSList<SiteMapLayer> SiteLayers { get; set; }

        protected SiteLayerMarker()
		{
		}
	}
}
