/*
 * Names the chart kinds, from EQA summary and test-site distribution to HR resources and EQA
 * performance.
 */
namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels
{
	public enum ChartTypes
	{
		EqaSummary,
		TestSitesDistribution,
		HrResources,
		PeriodEqaPerfomanance,
		SiteEqaPerformance
    }
}
