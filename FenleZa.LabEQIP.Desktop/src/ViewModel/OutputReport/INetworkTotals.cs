/*
 * Summary figures for one network: distances as doubles, times as preformatted strings,
 * utilization, coverage and the number of unassigned sites.
 */
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.ViewModel.OutputReport
{
    public interface INetworkTotals
    {
        string Name { get; }
        double TotalDistance { get; }
        double AverageDistance { get; }
        string TotalTime { get; }
        string AverageTime { get; }
        UtilizationRange UtilizationRange { get; }
        double TotalUtilization { get; }
        double AverageUtilization { get; }
        double Coverage { get; }
	    int UnassignedSites { get; }

	    /// <summary>
	    /// Takes the test type that the figures are computed for.
	    /// </summary>
	    void Calculate(TestType testType);
    }
}
