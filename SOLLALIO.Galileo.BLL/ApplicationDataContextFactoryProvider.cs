namespace SOLLALIO.Galileo.BLL
{
    using System;

    using Galileo.Data;

    /// <summary>
    /// Provides an ApplicationDataContextFactory for BLL objects that need to retrieve and save data.
    /// This provider can be initialized with an alternative factory, but if not is initialized with a basic ApplicationDataContextFactory
    /// </summary>
    public class ApplicationDataContextFactoryProvider
    {
        #region Static Fields
        /// <summary>
        /// Shared by every BLL object built with a default constructor; it stays null until
        /// GetFactory or SetContext runs, and one SetContext replaces it for all later
        /// constructions.
        /// </summary>
        private static ApplicationDataContextFactory _applicationDataContextFactory;
        #endregion

        #region Public Methods and Operators
        /// <summary>
        ///     Gets an instance of the ApplicationDataContextFactory, creates one if one does not exist
        /// </summary>
        /// <returns>An instance of an ApplicationDataContextFactory</returns>
        public static ApplicationDataContextFactory GetFactory()
        {
            // Lazy creation with no lock, so two threads arriving first together may each build a
            // factory; one of them is kept.
            if (_applicationDataContextFactory == null)
            {
                _applicationDataContextFactory = new ApplicationDataContextFactory();
            }

            return _applicationDataContextFactory;
        }

        /// <summary>
        /// sets the application data context factory
        /// </summary>
        /// <param name="factory">a new ApplicationDataContextFactory to be used</param>
        public static void SetContext(ApplicationDataContextFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            // Objects already built keep the repository made from the previous factory; only later
            // constructions see this one.
            _applicationDataContextFactory = factory;
        }
        #endregion
    }
}
