/*
 * Data for drawing one network on the output report map: colour, marker name, integer marker size
 * and line thickness, the test type, and the linkages, sites, test sites and unassigned sites to
 * show.
 */
using System.Collections.Generic;
using System.Windows.Media;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Interfaces;

namespace FenleZa.LabEQIP.Desktop.ViewModel.OutputReport
{
	public interface IOutputReportMapLayer
	{
		Brush Color { get; }
		string SiteMarker { get; }
		int MarkerSize { get; }
		int LineThickness { get; }
		TestType TestType { get; set; }

		IList<ISiteLinkage> Linkages { get; }
		IList<ISite> Sites { get; }
		IList<ISite> TestSites { get; }
		IList<ISite> UnassignedSites { get; }
	}
}
