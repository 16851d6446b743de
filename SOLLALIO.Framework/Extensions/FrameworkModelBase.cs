/*
 * Treats a model as populated only when it is non-null and has an Id above 0, so a blank model
 * with Id 0 reports false.
 */
using SOLLALIO.Framework.Data;

namespace SOLLALIO.Framework.Extensions
{
    public static class FrameworkModelBase
    {
        public static bool IsModelPopulated<T>(this T model) where T : ModelBase
        {
            return model != null && model.Id > 0;
        }
    }
}
