/*
 * Holds the line style for network links: a thickness, a colour string and an arrow loaded through
 * ArrowId; both network map layer kinds point at rows of it.
 */
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities.MapLayers
{
	[MapTo("NetworkLinkMapLayer")]
	public abstract class NetworkLinkMapLayer : EntityBase<NetworkLinkMapLayer>
	{
		public abstract double LineThickness { get; set; }
		public abstract string LineColor { get; set; }

		[ManyToOne(LocalKey = "ArrowId", ForeignKey = "Id")]
		public abstract LinkLayerArrow Arrow { get; set; }

		protected NetworkLinkMapLayer()
		{
		}
	}
}
