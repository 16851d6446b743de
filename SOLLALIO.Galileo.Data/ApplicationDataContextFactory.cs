/*
 * Builds ApplicationDataContext instances, either over one connection supplied at construction or,
 * when none was given, from the default named connection string. The explicit interface member
 * returns the same typed context as a plain DbContext.
 */
using System.Data.Common;
using System.Data.Entity;
using SOLLALIO.Framework.Data;

namespace SOLLALIO.Galileo.Data
{
    public class ApplicationDataContextFactory : IDataContextFactory
    {
        #region Private Fields

        /// <summary>
        /// Null unless set by the connection constructor; CreateContext branches on it.
        /// </summary>
        private DbConnection _dbConnection;

        #endregion Private Fields

        #region Constructor(s)

        public ApplicationDataContextFactory()
        {
        }

        public ApplicationDataContextFactory(DbConnection connection)
        {
            // A shared connection is passed on with contextOwnsConnection false, so disposing one
            // created context leaves the connection open for the next.
            _dbConnection = connection;
        }

        #endregion Constructor(s)

        #region IDataContextFactory Implementation

        /// <summary>
        /// Forwards to the typed method, so both paths build contexts alike.
        /// </summary>
        DbContext IDataContextFactory.CreateContext() => CreateContext();

        public ApplicationDataContext CreateContext()
        {
            if (_dbConnection != null)
            {
                return new ApplicationDataContext(_dbConnection, false);
            }

            return new ApplicationDataContext();
        }

        #endregion IDataContextFactory Implementation
    }
}
