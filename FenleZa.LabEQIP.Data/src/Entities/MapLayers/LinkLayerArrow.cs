/*
 * Holds the arrow for network links: a geometry path string plus the IsCapInMiddle and
 * IsDirectionReverted flags, reached from NetworkLinkMapLayer through its ArrowId column.
 */
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities.MapLayers
{
	[MapTo("LinkLayerArrow")]
	public abstract class LinkLayerArrow : EntityBase<LinkLayerArrow>
	{
		public abstract string GeometryPath { get; set; }
		public abstract bool IsCapInMiddle { get; set; }
		public abstract bool IsDirectionReverted { get; set; }

        protected LinkLayerArrow()
		{
		}
	}
}
