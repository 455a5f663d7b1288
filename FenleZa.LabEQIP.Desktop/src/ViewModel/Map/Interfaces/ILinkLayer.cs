/*
 * Map layer that draws site linkages as lines with a thickness, colour and arrow style.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Data.Entities.MapLayers;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces
{
	public interface ILinkLayer : IMapLayer, INotifyPropertyChanged
	{
		double LineThickness { get; set; }
		LinkLayerArrow Arrow { get; set; }
		Brush LineColor { get; set; }
		IEnumerable<ISiteLinkage> Linkages { get; }

		/// <summary>
		/// Resets the styling properties.
		/// </summary>
		void SetDefaults();
		/// <summary>
		/// Loads the linkages, optionally from the items source it is given; null is the default.
		/// </summary>
		void LoadRelatedEntities(IEnumerable itemsSource = null);
	}
}
