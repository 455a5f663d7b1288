/*
 * Five utilization bands, declared from lowest to highest.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Reporting
{
    public enum EquipmentUtilizationReportCategory
    {
		VeryLow,
		Low,
		Normal,
		High,
		VeryHigh
	}
}
