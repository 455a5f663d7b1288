/*
 * Holds shared numeric constants for distance, calendar and angle calculations.
 */
namespace FenleZa.LabEQIP.Common {
    public static class UniversalConsts {
        /// <summary>
        /// Kilometres in one mile.
        /// </summary>
        public const double KmInMile = 1.609344;
        public const int MonthsInYear = 12;
        public const double EarthRadius = 6372.795;
        /// <summary>
        /// Equals pi / 180, so 90 degrees times this gives about 1.5708 radians.
        /// </summary>
        public const double DegreesToRadians = 0.017453292519943295;
    }
}
