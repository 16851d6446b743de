// Stand-in for the Swashbuckle.Core package (XML comments reader), written here because no
// package registry reachable from this project serves Swashbuckle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Swashbuckle.Application
{
    /// <summary>Summaries and parameter texts of methods, read from XML documentation files.</summary>
    internal sealed class XmlComments
    {
        private readonly List<XElement> _members = new List<XElement>();

        public XmlComments(IEnumerable<string> paths)
        {
            foreach (var path in paths.Select(Locate).Where(p => p != null))
            {
                try
                {
                    _members.AddRange(XDocument.Load(path).Descendants("member"));
                }
                catch (Exception)
                {
                    // an unreadable file is skipped like a missing one
                }
            }
        }

        /// <summary>The path as given, else with '\' as '/' and the file name matched ignoring case.</summary>
        internal static string Locate(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (File.Exists(path)) return path;
            var unix = path.Replace('\\', '/');
            if (File.Exists(unix)) return unix;
            var dir = Path.GetDirectoryName(unix);
            var name = Path.GetFileName(unix);
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir)
                .FirstOrDefault(f => string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase));
        }

        public XElement Method(MethodInfo method)
        {
            if (method?.DeclaringType == null) return null;
            var prefix = "M:" + method.DeclaringType.FullName?.Replace('+', '.') + "." + method.Name;
            var candidates = _members.Where(m =>
            {
                var name = (string)m.Attribute("name") ?? "";
                return name == prefix || name.StartsWith(prefix + "(", StringComparison.Ordinal);
            }).ToList();
            if (candidates.Count <= 1) return candidates.FirstOrDefault();
            // overloads: prefer the one whose member name lists as many parameters as the method has
            var count = method.GetParameters().Length;
            return candidates.FirstOrDefault(m => ParameterCount((string)m.Attribute("name")) == count) ?? candidates[0];
        }

        /// <summary>Number of parameters in "M:T.Method(A,B{C,D})": top-level commas plus one.</summary>
        private static int ParameterCount(string memberName)
        {
            var open = memberName.IndexOf('(');
            if (open < 0 || memberName.EndsWith("()", StringComparison.Ordinal)) return 0;
            int depth = 0, count = 1;
            foreach (var c in memberName.Substring(open + 1))
            {
                if (c == '{' || c == '[') depth++;
                else if (c == '}' || c == ']') depth--;
                else if (c == ',' && depth == 0) count++;
            }
            return count;
        }

        public static string Text(XElement element)
        {
            if (element == null) return null;
            var parts = element.Nodes().Select(n =>
                n is XText t ? t.Value
                : n is XElement e && e.Attribute("cref") != null ? ((string)e.Attribute("cref")).Split('.').Last()
                : n is XElement e2 && e2.Attribute("name") != null && !e2.HasElements && e2.Value.Length == 0 ? (string)e2.Attribute("name")
                : n is XElement e3 ? Text(e3)
                : "");
            var text = Regex.Replace(string.Concat(parts), @"\s+", " ").Trim();
            return text.Length == 0 ? null : text;
        }
    }
}
