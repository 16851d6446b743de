namespace SOLLALIO.Galileo.BLL
{
    #region Namespace
    using System.Collections.Generic;

    using Framework.Data;
    using Framework.Validation;

    using Data;
    #endregion

    /// <summary>
    /// BLL Class for ApplicationLogEntryCollection
    /// </summary>
    public class ApplicationLogEntryCollection : BusinessObjectCollectionBase<ApplicationLogEntry, Entity.ApplicationLogEntry>
    {
        #region Fields
        /// <summary>
        /// The same repository instance is handed to the base collection too.
        /// </summary>
        private ApplicationLogEntryDataRepository _dataRepository;
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationLogEntryCollection"/> class.
        /// </summary>
        public ApplicationLogEntryCollection() : this(new ApplicationLogEntryDataRepository(ApplicationDataContextFactoryProvider.GetFactory()))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationLogEntryCollection"/> class.
        /// </summary>
        /// <param name="repository">IDataRepository</param>
        public ApplicationLogEntryCollection(ApplicationLogEntryDataRepository repository)
            : base(repository)
        {
            // Unlike the single entry, a null repository is not rejected here; it is passed to the
            // base as given.
            this._dataRepository = repository;
        }
        #endregion

        /// <summary>
        /// Hands loaded entities to the base collection's result processing, which builds the BLL
        /// items from them.
        /// </summary>
        internal void ApplyModels(System.Collections.Generic.ICollection<SOLLALIO.Galileo.Entity.ApplicationLogEntry> models)
        {
            ProcessResults(models);
        }

    }
}
