/*
 * Read-only view of a site: its id, optional latitude and longitude with a geocoded flag, and its
 * name and code.
 */
namespace FenleZa.LabEQIP.Data.Entities.Interfaces
{
    public interface ISite
    {
        int Id { get; }
        double? Latitude { get; }
        double? Longitude { get; }
        bool IsGeocoded { get; }

        string Name { get; }
        string Code { get; }
        string ToString();
    }
}
