using System.ComponentModel;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces
{
	/// <summary>
	/// Groups one link layer with site, test site and unassigned site layers.
	/// </summary>
	public interface INetworkLayer : IMapLayer, INotifyPropertyChanged
	{
		/// <summary>
		/// Layer for displaying links
		/// </summary>
		ILinkLayer LinkLayer { get; }

		/// <summary>
		/// Layer for displaying sites
		/// </summary>
		ISiteLayer SiteLayer { get; }

		/// <summary>
		/// Layer for displaying test sites
		/// </summary>
		ISiteLayer TestSiteLayer { get; }

		/// <summary>
		/// Layer for displaying unassigned sites
		/// </summary>
		ISiteLayer UnassignedSiteLayer { get; }
	}
}
