/*
 * Supplies the option lists that map layer settings pick from: marker shapes, arrows, colours,
 * marker sizes, line thicknesses, extra filter tables, patient types and test types that have
 * patients.
 */
using System.Collections.Generic;
using System.Windows.Media;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces
{
	public interface ILayersRelatedDataProvider
	{
		List<SiteLayerMarker> Markers { get; }
		List<ArrowListItem> Arrows { get; }
		List<SolidColorBrush> MarkerColors { get; }
		List<double> MarkerSizes { get; }
		List<double> LineThicknesses { get; }
		List<AdditionalFilterTable> AdditionalFilterTables { get; }
		List<PatientsTypeListItem> PatientsTypes { get; }
		List<TestType> TestTypesWithPatients { get; }

		/// <summary>
		/// Hands out a colour for a new layer, so each layer can be told apart.
		/// </summary>
		SolidColorBrush GetUniqueColor();
		/// <summary>
		/// Builds legend entries for a type T that is a struct and implements IConvertible.
		/// </summary>
		List<LegendItem<T>> GetLegendItems<T>() where T : struct, System.IConvertible;
    }
}
