/*
 * Pairs a resource name with its content stream, and declares lookups of one resource by name or
 * of many by a string predicate.
 */
namespace FenleZa.LabEQIP.Common.Interfaces
{
    using System.Collections.Generic;
    using System.IO;

    public class Resource
    {
        public string Name { get; set; }
        public Stream Content { get; set; }
    }

    public interface IResourcesLocator
    {
        Resource GetResource(string resourceName);
        IEnumerable<Resource> GetResources(System.Predicate<string> pattern);
    }
}
