namespace FenleZa.LabEQIP.Common.Interfaces {
    /// <summary>
    /// A read-only geographic position that exposes only its latitude and longitude.
    /// </summary>
    public interface IPoint
    {
        /// <summary>
        /// Geographical latitude coordinate.
        /// </summary>
        double Latitude { get; }

        /// <summary>
        /// Geographical longitude coordinate.
        /// </summary>
        double Longitude { get; }
    }
}
