// Stand-in for the WebActivatorEx package (ActivationManager), written here because no
// package registry reachable from this project serves WebActivatorEx. ASP.NET (and Mono's
// System.Web) calls Run through the System.Web.PreApplicationStartMethod attribute below when
// this assembly is in the application's bin folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Compilation;

[assembly: System.Web.PreApplicationStartMethod(typeof(WebActivatorEx.ActivationManager), "Run")]

namespace WebActivatorEx
{
    public static class ActivationManager
    {
        private static readonly object Gate = new object();
        private static readonly HashSet<string> Done = new HashSet<string>();

        /// <summary>
        /// Finds every <see cref="PreApplicationStartMethodAttribute"/> in the application's
        /// assemblies and invokes each named method once.
        /// </summary>
        public static void Run()
        {
            lock (Gate)
            {
                foreach (var assembly in ApplicationAssemblies())
                {
                    PreApplicationStartMethodAttribute[] attributes;
                    try
                    {
                        attributes = (PreApplicationStartMethodAttribute[])
                            assembly.GetCustomAttributes(typeof(PreApplicationStartMethodAttribute), false);
                    }
                    catch (Exception)
                    {
                        continue; // an assembly whose attributes cannot be read has none of ours
                    }
                    foreach (var attribute in attributes.OrderBy(a => a.Type.FullName).ThenBy(a => a.MethodName))
                    {
                        if (Done.Add(attribute.Type.AssemblyQualifiedName + "::" + attribute.MethodName))
                            attribute.InvokeMethod();
                    }
                }
            }
        }

        private static IEnumerable<Assembly> ApplicationAssemblies()
        {
            var found = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);
            void Add(Assembly a)
            {
                if (a != null && !a.IsDynamic && !found.ContainsKey(a.FullName))
                    found[a.FullName] = a;
            }

            try
            {
                foreach (var a in BuildManager.GetReferencedAssemblies().OfType<Assembly>())
                    Add(a);
            }
            catch (Exception)
            {
                // not hosted by ASP.NET (or not available yet): fall back to the bin folder below
            }
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                Add(a);
            foreach (var path in BinAssemblyFiles())
            {
                try
                {
                    var name = AssemblyName.GetAssemblyName(path);
                    if (!found.ContainsKey(name.FullName))
                        Add(Assembly.Load(name));
                }
                catch (Exception)
                {
                    // not a managed assembly, or one that cannot load here: skip it
                }
            }
            // only assemblies that can carry our attribute, i.e. that reference this assembly
            var self = typeof(ActivationManager).Assembly.GetName().Name;
            return found.Values.Where(a => a.GetReferencedAssemblies().Any(r => r.Name == self));
        }

        private static IEnumerable<string> BinAssemblyFiles()
        {
            var setup = AppDomain.CurrentDomain.SetupInformation;
            var dirs = new List<string>();
            if (!string.IsNullOrEmpty(setup.PrivateBinPath))
                dirs.AddRange(setup.PrivateBinPath.Split(';')
                    .Select(p => Path.IsPathRooted(p) ? p : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, p)));
            dirs.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin"));
            dirs.Add(AppDomain.CurrentDomain.BaseDirectory);
            return dirs.Where(Directory.Exists)
                .Distinct()
                .SelectMany(d => Directory.GetFiles(d, "*.dll"))
                .Distinct(StringComparer.Ordinal);
        }
    }
}
