/*
 * Computes testing capacity, sample demand, utilization percentages, and distances and travel
 * times between sites. Utilization takes yearly capacity summed over the equipment and demand
 * summed over the assigned sites, then expresses demand as a percentage of capacity. Demand uses
 * per-patient test counts and prevalence read from the injected settings manager, chosen by the
 * test type's flags. A distance is a great-circle angle times UniversalConsts.EarthRadius and a
 * circuity factor, and a time is that distance over a speed, in ticks. Site overloads return 0
 * when either site is not geocoded, while point overloads pass their coordinates straight through.
 */
using System;
using System.Linq;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Common.Interfaces;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Data.Entities.Settings;

namespace FenleZa.LabEQIP.Desktop.Services
{
    public class Calculations : ICalculations
    {
        /// <summary>
        /// Supplies the test counts and HIV prevalence used by GetSamplesRequirementsPerYear; they
        /// are read from it at each call rather than cached here.
        /// </summary>
        private readonly ISettingsManager _settingsManager;

        public Calculations(ISettingsManager settingsManager)
        {
            _settingsManager = settingsManager;
        }

        /// <summary>
        /// Computes the utilization percentage of a site machine based on test type given the assigned sites and machines (equipments).
        /// </summary>
        public double GetTestSiteUtilization(TestType testType, int monthUsage, Site[] assignedSites, Equipment[] equipments)
        {
            // Capacity and demand are computed independently, so the result can exceed 100 when
            // the sites need more tests than the equipment can run.
            var totalMaxThroughput = GetTestSiteTotalMaxThroughput(monthUsage, equipments);
            var currentLoad = GetTestSiteCurrentLoad(assignedSites, testType);

            return GetTestSiteUtilization(currentLoad, totalMaxThroughput);
        }

		public double GetTestSiteUtilization(double currentLoad, double totalMaxThroughput)
		{
			// Zero capacity (no equipment, or monthUsage 0) returns 0 instead of dividing by zero;
			// otherwise a load of 3000 against a capacity of 6000 gives 50.
			if (Math.Abs(totalMaxThroughput) < Double.Epsilon) return 0;

			return currentLoad / totalMaxThroughput * 100;
		}

        public double GetMaxThroughputPerYear(Equipment equipment, int monthUsage)
        {
            // Product of the equipment's throughput, monthUsage and MonthsInYear; a negative
            // monthUsage gives a negative capacity.
            return equipment.MaxThroughput * monthUsage * UniversalConsts.MonthsInYear;
        }

        public double GetTestSiteTotalMaxThroughput(int monthUsage, Equipment[] equipments)
        {
            // An empty equipment array sums to 0, which the utilization overload then turns into 0
            // percent.
            return equipments.Sum(e => GetMaxThroughputPerYear(e, monthUsage));
        }

        /// <summary>
        /// Computes the required samples per year of a given site based on a given test type.
        /// </summary>
        public double GetSamplesRequirementsPerYear(TestType testType, Site site)
        {
			// A null test type yields zero demand; the site is only read inside the three matching
			// branches below.
			if (testType == null) {
				return 0;
			}
			else if (testType.IsCD4)
            {
                // Each patient group is weighted by its own per-patient yearly count; counts of 2
                // and 1 with 100 and 50 patients give 250.
                return _settingsManager.Optimization_CD4PatientsOnTreatmentTestCount * site.PatientsOnTreatment
                     + _settingsManager.Optimization_CD4PatientsOnPreTreatmentTestCount * site.PatientsOnPreTreatment;
            }
            // The checks run in the order CD4, viral load, EID, so a test type with several flags
            // set uses the first one that matches.
            if (testType.IsViralLoad)
            {
                return _settingsManager.Optimization_ViralLoadPatientsOnTreatmentTestCount * site.PatientsOnTreatment
                    + _settingsManager.Optimization_ViralLoadPatientsOnPreTreatmentTestCount * site.PatientsOnPreTreatment;
            }
            if (testType.IsEID)
            {
                // Demand is the prevalence percentage of pregnant women; 1000 women at 5 percent
                // gives 50.
                return (site.PregnantWomen * _settingsManager.Optimization_HivPrevalencePercent) / 100;
            }

            // Test types with none of the three flags add nothing to a site's load.
            return 0;
        }

        public double GetTestSiteCurrentLoad(Site[] assignedSites, TestType testType)
        {
            // Every assigned site is evaluated with the same test type, and an empty array gives a
            // load of 0.
            return assignedSites.Sum(s => GetSamplesRequirementsPerYear(testType, s));
        }

        public double GetDistance(double lat1, double lng1, double lat2, double lng2, double circuityFactor)
        {
            // Math.Cos and Math.Sin take radians, so all four coordinates are converted before any
            // trigonometry.
            lat1 *= UniversalConsts.DegreesToRadians; // Convert from degree to radian
            lat2 *= UniversalConsts.DegreesToRadians;
            lng1 *= UniversalConsts.DegreesToRadians;
            lng2 *= UniversalConsts.DegreesToRadians;

            // Great-circle central angle computed with atan2
            var cosLat1 = Math.Cos(lat1);
            var sinLat1 = Math.Sin(lat1);
            var cosLat2 = Math.Cos(lat2);
            var sinLat2 = Math.Sin(lat2);
            var deltaLng = lng2 - lng1;
            var cosDeltaLng = Math.Cos(deltaLng);
            var sinDeltaLng = Math.Sin(deltaLng);
            // y is the sine and x the cosine of the central angle; Atan2 keeps precision both for
            // nearby points and for nearly opposite points.
            var y = Math.Sqrt(Math.Pow(cosLat2 * sinDeltaLng, 2) + Math.Pow(cosLat1 * sinLat2 - sinLat1 * cosLat2 * cosDeltaLng, 2));
            var x = sinLat1 * sinLat2 + cosLat1 * cosLat2 * cosDeltaLng;
            var centralAngle = Math.Atan2(y, x);
            // Scaling by the circuity factor lengthens the great-circle arc, so a factor of 1.2
            // gives a 20 percent longer distance, rounded to three decimals.
            return Math.Round(centralAngle * UniversalConsts.EarthRadius * circuityFactor, 3);
        }

        public double GetDistance(IPoint a, IPoint b, double circuityFactor)
		{
			// IPoint coordinates are passed straight through, with no geocoding check.
			return GetDistance(a.Latitude, a.Longitude,
				               b.Latitude, b.Longitude, circuityFactor);
		}

        public double GetDistance(ISite a, ISite b, double circuityFactor)
        {
            // A site without coordinates gives a distance of 0, the same value as two identical
            // points, and its nullable Latitude and Longitude are not read.
            if (!a.IsGeocoded || !b.IsGeocoded)
                return 0;

            return GetDistance(a.Latitude.Value, a.Longitude.Value,
                               b.Latitude.Value, b.Longitude.Value, circuityFactor);
        }

        public long GetTime(double distance, double speed)
        {
            // TimeSpan ticks are 100 ns, so one hour is 36,000,000,000 ticks. For example, 120 km
            // at 60 km/h gives 72,000,000,000 ticks.
            // A speed of 0 makes the result infinite, and Convert.ToInt64 then throws
            // OverflowException.
            return Convert.ToInt64((distance / speed) * TimeSpan.TicksPerHour);
        }

        public long GetTime(double lat1, double lng1, double lat2, double lng2, double circuityFactor, double speed)
        {
            // The distance is already rounded to three decimals, so the time is derived from the
            // rounded value.
            var distance = GetDistance(lat1, lng1, lat2, lng2, circuityFactor);
            return GetTime(distance, speed);
        }

        public long GetTime(ISite a, ISite b, double circuityFactor, double speed)
        {
            // Returns 0 before speed is used, so a speed of 0 does not throw when either site
            // lacks coordinates.
            if (!a.IsGeocoded || !b.IsGeocoded)
                return 0;

            return GetTime(a.Latitude.Value, a.Longitude.Value,
                           b.Latitude.Value, b.Longitude.Value, circuityFactor, speed);
        }

        public long GetTime(IPoint a, IPoint b, double circuityFactor, double speed)
		{
			// No geocoding check; a speed of 0 reaches the tick conversion.
			return GetTime(a.Latitude, a.Longitude,
				           b.Latitude, b.Longitude, circuityFactor, speed);
		}
    }
}
