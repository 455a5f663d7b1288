using System.Collections.Generic;
using GMap.NET.Internals;
using GMap.NET.WindowsPresentation;
using FenleZa.LabEQIP.Desktop.Services.Reporting;
using FenleZa.LabEQIP.Desktop.Services.ShpService;
using FenleZa.LabEQIP.Desktop.View.Map;
using FenleZa.LabEQIP.Desktop.ViewModel.Map;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;
using FenleZa.LabEQIP.Desktop.ViewModel.OutputReport;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync
{
	/// <summary>
	/// Keeps GMap markers in step with the map layers added or removed.
	/// </summary>
	public interface IGMapMarkerCollection
	{
		void AddRange(IEnumerable<IMapLayer> mapLayers);
		void Add(IMapLayer mapLayer);
		/// <summary>
		/// doInvalidateMap lets batch callers skip a redraw per site layer and refresh the map once.
		/// </summary>
		void Add(IMapLayer mapLayer, bool doInvalidateMap);
		void Remove(IMapLayer mapLayer);
		void Clear();
	}
}
