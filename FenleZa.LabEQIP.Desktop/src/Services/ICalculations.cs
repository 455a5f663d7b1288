/*
 * Contract for test-site load, throughput and utilization figures, and for travel distance and
 * time between two locations. Utilization can be computed from raw entities or from a current load
 * and total maximum throughput that were already worked out. Distance and time each accept raw
 * coordinates, IPoint or ISite, scaled by a circuity factor.
 */
namespace FenleZa.LabEQIP.Desktop.Services
{
	public interface ICalculations
	{
		double GetTestSiteUtilization(Data.Entities.TestType testType, int monthUsage,
			Data.Entities.Site[] assignedSites, Data.Entities.Equipment[] equipments);

		/// <summary>
		/// Takes the two figures that GetTestSiteCurrentLoad and GetTestSiteTotalMaxThroughput
		/// produce.
		/// </summary>
		double GetTestSiteUtilization(double currentLoad, double totalMaxThroughput);

		double GetTestSiteCurrentLoad(Data.Entities.Site[] assignedSites, Data.Entities.TestType testType);

		double GetMaxThroughputPerYear(Data.Entities.Equipment equipment, int monthUsage);

		double GetTestSiteTotalMaxThroughput(int monthUsage, Data.Entities.Equipment[] equipments);

		double GetSamplesRequirementsPerYear(Data.Entities.TestType testType, Data.Entities.Site site);
		double GetDistance(double lat1, double lng1, double lat2, double lng2, double circuityFactor);
		double GetDistance(Common.Interfaces.IPoint a, Common.Interfaces.IPoint b, double circuityFactor);

		double GetDistance(Data.Entities.Interfaces.ISite a, Data.Entities.Interfaces.ISite b,
			double circuityFactor);

		/// <summary>
		/// Time is returned as a long, so results are whole units. The other GetTime overloads take
		/// the same inputs as GetDistance, plus speed.
		/// </summary>
		long GetTime(double distance, double speed);
		long GetTime(double lat1, double lng1, double lat2, double lng2, double circuityFactor, double speed);
		long GetTime(Common.Interfaces.IPoint a, Common.Interfaces.IPoint b, double circuityFactor, double speed);

		long GetTime(Data.Entities.Interfaces.ISite a, Data.Entities.Interfaces.ISite b, double circuityFactor,
			double speed);
	}
}
