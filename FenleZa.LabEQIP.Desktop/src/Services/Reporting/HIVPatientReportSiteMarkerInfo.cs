/*
 * Map marker for one site on the HIV patient map: its location, patient count, drawn size,
 * relative position within the size range, and z-order.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Reporting {
    public class HIVPatientReportSiteMarkerInfo {

        public string Name { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Patients { get; set; }

        public double Size { get; set; }

        public double RelativeSize { get; set; }

        public int ZIndex { get; set; }
    }
}
