/*
 * Map layer that draws sites as markers, with a colour, size and shape, and optionally with site
 * names.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using ISite = FenleZa.LabEQIP.Data.Entities.Interfaces.ISite;
using FenleZa.LabEQIP.Data.Entities.MapLayers;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces
{
	public interface ISiteLayer : IMapLayer, INotifyPropertyChanged
	{
		Brush MarkerColor { get; set; }
		double MarkerSize { get; set; }
		SiteLayerMarker LayerMarker { get; set; }
		bool ShowSiteNames { get; set; }
		IEnumerable<ISite> Sites { get; }
		/// <summary>
		/// Returns key-value details for one site.
		/// </summary>
		Dictionary<string, string> GetMetadata(ISite site);
		void SetDefaults();
		/// <summary>
		/// Fills Sites, optionally from a supplied items source.
		/// </summary>
		void LoadRelatedEntities(IEnumerable itemsSource = null);
	}
}
