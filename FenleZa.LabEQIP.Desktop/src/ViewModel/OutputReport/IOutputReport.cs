/*
 * Output report that compares two selected networks, each with its own map layer, and holds the
 * comparison in NetworksCompareResult.
 */
using System.ComponentModel;

namespace FenleZa.LabEQIP.Desktop.ViewModel.OutputReport
{
	public interface IOutputReport : INotifyPropertyChanged
	{
		INetworkTotals SelectedNetwork1 { get; set; }
		IOutputReportMapLayer NetworkLayer1 { get;}
		INetworkTotals SelectedNetwork2 { get; set; }
		IOutputReportMapLayer NetworkLayer2 { get;}
		NetworkLayerCompareResult NetworksCompareResult { get; set; }
    }
}
