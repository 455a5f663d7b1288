/*
 * Map layer for equipment utilization of one test type. It exposes the per-site marker info that
 * the marker factory draws and raises property change notifications.
 */
using System.ComponentModel;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Desktop.Services.Reporting;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces
{
	public interface IEquipmentUtilizationLayer : IMapLayer, INotifyPropertyChanged
	{
	    TestType TestType { get; set; }
        EquipmentUtilizationReportSiteMarkerInfo[] SitesInfo { get; }
    }
}
