using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FenleZa.LabEQIP.Common.Interfaces;

namespace FenleZa.LabEQIP.Common
{
    /// <summary>
    /// Finds resources embedded under their bare file name (e.g. "DatabaseCreationScript.sql") in
    /// the program's own assemblies: those loaded whose name starts with FenleZa.LabEQIP, and the
    /// program assemblies they reference, which are loaded here if nothing has loaded them yet.
    /// </summary>
    public class ResourcesLocator : IResourcesLocator
    {
        private const string ProgramAssemblyPrefix = "FenleZa.LabEQIP";

        public Resource GetResource(string resourceName)
        {
            return GetResources(name => name == resourceName).FirstOrDefault();
        }

        public IEnumerable<Resource> GetResources(Predicate<string> pattern)
        {
            return from assembly in GetProgramAssemblies()
                   from name in assembly.GetManifestResourceNames()
                   where pattern(name)
                   select new Resource { Name = name, Content = assembly.GetManifestResourceStream(name) };
        }

        private static IEnumerable<Assembly> GetProgramAssemblies()
        {
            var found = new Dictionary<string, Assembly>();
            var pending = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && IsProgramAssembly(a.GetName())));
            while (pending.Count > 0)
            {
                var assembly = pending.Dequeue();
                if (found.ContainsKey(assembly.FullName))
                    continue;
                found.Add(assembly.FullName, assembly);
                foreach (var reference in assembly.GetReferencedAssemblies().Where(IsProgramAssembly))
                    pending.Enqueue(Assembly.Load(reference));
            }
            return found.Values;
        }

        private static bool IsProgramAssembly(AssemblyName name)
        {
            return name.Name.StartsWith(ProgramAssemblyPrefix, StringComparison.Ordinal);
        }
    }
}
