/*
 * Map layer showing how patients of the chosen PatientsType are spread across sites. It is drawn
 * in MarkerColor, and SitesInfo holds the per-site data that is passed with that colour to the
 * marker factory.
 */
using System.ComponentModel;
using System.Windows.Media;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Desktop.Services.Reporting;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces
{
	public interface IHIVPatientsDistributionLayer : IMapLayer, INotifyPropertyChanged
	{
	    SolidColorBrush MarkerColor { get; set; }
	    PatientsType PatientsType { get; set; }
        HIVPatientReportSiteMarkerInfo[] SitesInfo { get; }
    }
}
