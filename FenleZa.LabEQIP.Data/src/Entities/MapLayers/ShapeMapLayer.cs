/*
 * Extends a MapLayer row, sharing its Id, with the path of a shape file and its line and fill
 * styling; colours are strings and FillOpacity is a double.
 */
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities.MapLayers
{
	[MapTo("ShapeMapLayer")]
	public abstract class ShapeMapLayer : EntityBase<ShapeMapLayer>
	{
		[OneToOne(LocalKey = "Id", ForeignKey = "Id")]
		public abstract MapLayer Layer { get; set; }

		public abstract string ShapeFilePath { get; set; }
		public abstract double LineThickness { get; set; }
		public abstract string LineColor { get; set; }
		public abstract string FillColor { get; set; }
		public abstract double FillOpacity { get; set; }

        protected ShapeMapLayer()
		{
		}
	}
}
