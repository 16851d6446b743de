// Stand-in for the WebActivatorEx package (ActivationManager), written here because no
// package registry reachable from this project serves WebActivatorEx. ASP.NET (and Mono's
// System.Web) calls Run through the System.Web.PreApplicationStartMethod attribute below when
// this assembly is in the application's bin folder.
using System;
using System.Collections.Generic;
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
            // Only assemblies that can carry our attribute, i.e. that reference this assembly.
            var self = typeof(ActivationManager).Assembly.GetName().Name;
            return BuildManager.GetReferencedAssemblies().OfType<Assembly>()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == self));
        }
    }
}
