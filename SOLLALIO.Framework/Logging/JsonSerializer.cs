/*
 * Renders any object as indented JSON with Json.NET. A reference that would loop back to an object
 * already being written is skipped rather than throwing.
 */
using Newtonsoft.Json;

namespace SOLLALIO.Framework.Logging
{
    public static class JsonSerializer
    {
        public static string SerializeObject(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.Indented,
                new JsonSerializerSettings
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                });
        }
    }
}
