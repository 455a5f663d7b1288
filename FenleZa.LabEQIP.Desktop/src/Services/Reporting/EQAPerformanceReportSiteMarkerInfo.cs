/*
 * Map marker for one site in the EQA performance report. It holds the site's position, a nullable
 * average score, its utilization and pass category, and two commands that share one command
 * parameter.
 */
using System.Windows.Input;
namespace FenleZa.LabEQIP.Desktop.Services.Reporting {
    public class EQAPerformanceReportSiteMarkerInfo {
        
        public string Name { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? AverageScore { get; set; }

        public double Utilization { get; set; }

        public ICommand PerformanceOverTimeCommand { get; set; }

        public ICommand HrStatisticsCommand { get; set; }

        public object CommandParameter { get; set; }

        public EQAPerformanceReportPassCategory Category { get; set; }
    }
}
