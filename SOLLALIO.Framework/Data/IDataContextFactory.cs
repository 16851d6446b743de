using System.Data.Entity;

namespace SOLLALIO.Framework.Data
{
    /// <summary>
    /// Dynamic factory contract to export DataContext objects using the database provider the user has chosen.
    /// </summary>
    public interface IDataContextFactory
    {
        /// <summary>
        /// Instantiates a new <see cref="DbContext"/> object.
        /// </summary>
        /// <returns>The new context.</returns>
        DbContext CreateContext();
    }
}
