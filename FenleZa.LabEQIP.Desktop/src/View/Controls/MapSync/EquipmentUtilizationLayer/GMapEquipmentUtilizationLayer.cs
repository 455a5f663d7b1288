/*
 * Pairs an equipment utilization layer from the view model with the GMap.NET markers drawn for it.
 * The marker list starts empty and is filled by callers.
 */
using System.Collections.Generic;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync.EquipmentUtilizationLayer
{
    public class GMapEquipmentUtilizationLayer
    {
        public GMapEquipmentUtilizationLayer(IEquipmentUtilizationLayer layer)
        {
            EquipmentUtilizationLayer = layer;

            Markers = new List<GMapEquipmentUtilizationMarker>();
        }

        public IEquipmentUtilizationLayer EquipmentUtilizationLayer { get; set; }

        public List<GMapEquipmentUtilizationMarker> Markers { get; set; }
    }
}
