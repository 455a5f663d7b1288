/*
 * Ties a record to two sites, exposing each one as an ISite and as a nullable id.
 */
namespace FenleZa.LabEQIP.Data.Entities.Interfaces
{
    public interface ISiteLinkage
    {
        ISite Site { get; }
		
        ISite TestSite { get; }
        int? TestSiteId { get; set; }
        int? SiteId { get; set; }
    }
}
