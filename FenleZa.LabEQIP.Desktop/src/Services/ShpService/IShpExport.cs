/*
 * Writes map content to shapefiles. It can write site, link or optimization layers, or a plain set
 * of sites.
 */
using System.Collections.Generic;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;

namespace FenleZa.LabEQIP.Desktop.Services.ShpService
{
	public interface IShpExport
	{
		void ExportSiteLayer(ISiteLayer siteLayer, string filePath);
		void ExportLinkLayer(ILinkLayer linkLayer, string filePath);
		/// <summary>
		/// An INetworkLayer groups link, site, test-site and unassigned-site layers, so all of them
		/// are written from this single argument.
		/// </summary>
		void ExportOptimizationLayer(INetworkLayer optimizationLayer, string filePath);
		void ExportSites(IEnumerable<ISite> sites, string filePath);
    }
}
