using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using System.Data.Entity.Validation;
using SOLLALIO.Framework.Logging;
using SOLLALIO.Galileo.Config;
using SOLLALIO.Galileo.Entity;
using SOLLALIO.Galileo.Entity.Security;

namespace SOLLALIO.Galileo.Data
{
    /// <summary>
    /// EntityFramework data context for site security database.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ApplicationDataContext : DbContext
    {
        /// <summary>
        /// Static, so config is read once per AppDomain and shared by every context; a config
        /// change needs an app restart to take effect.
        /// </summary>
        private static readonly ApplicationConfiguration applicationConfiguration = new ApplicationConfiguration();
        private static readonly DataConfiguration dataConfiguration = new DataConfiguration();

        #region Constructor(s)

        /// <summary>
        /// Constructor for site security database context using default naming convention.
        /// </summary>
        public ApplicationDataContext()
            : this("name=ApplicationContextConnectionString")
        {
        }

        /// <summary>
        /// Constructor for site security database context using supplied db connection.
        /// </summary>
        /// <param name="connection">
        /// Db connection to use.
        /// </param>
        public ApplicationDataContext(DbConnection connection)
            : this(connection, true)
        {
        }

        /// <summary>
        /// Constructor for site security database context using supplied db connection and connection ownership.
        /// </summary>
        /// <param name="connection">
        /// Database connection.
        /// </param>
        /// <param name="contextOwnsConnection">
        /// Does context own provided db connection.
        /// </param>
        public ApplicationDataContext(DbConnection connection, bool contextOwnsConnection)
            : base(connection, contextOwnsConnection)
        {
            // Runs after the base constructor, so Configuration and Database are available here.
            InitializeContext();
        }

        /// <summary>
        /// Constructor for site security database context using supplied name or connection string.
        /// </summary>
        /// <param name="nameOrConnectionString">
        /// Name or connection string for database.
        /// </param>
        public ApplicationDataContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
            InitializeContext();
        }

        #endregion Constructor(s)

        #region Public Properties
        /// <summary>
        /// DB Set for Assessments.
        /// </summary>
        public DbSet<Assessment> Assessments { get; set; }
        /// <summary>
        /// Log events.
        /// </summary>
        public DbSet<LogEvent> LogEvents { get; set; }
        /// <summary>
        /// Question Categories.
        /// </summary>
        public DbSet<QuestionCategory> QuestionCategories { get; set; }
        /// <summary>
        /// Questions.
        /// </summary>
        public DbSet<Question> Questions { get; set; }
        /// <summary>
        /// Teams.
        /// </summary>
        public DbSet<Team> Teams { get; set; }

        /// <summary>
        /// Gets the ApplicationLogEntry entity set.
        /// </summary>
        public DbSet<ApplicationLogEntry> ApplicationLogEntries
        {
            // Set<T>() on each access, so this property is get-only and not assigned by DbContext
            // at construction.
            get { return Set<ApplicationLogEntry>(); }
        }

        #region Security

        /// <summary>
        /// Gets the UserComponentRole entity set.
        /// </summary>
        public DbSet<UserComponentRole> ComponentRoles
        {
            get { return Set<UserComponentRole>(); }
        }

        /// <summary>
        /// Gets the Permission entity set.
        /// </summary>
        public DbSet<Permission> Permissions
        {
            get { return Set<Permission>(); }
        }

        /// <summary>
        /// Gets the Role entity set.
        /// </summary>
        public DbSet<Role> Roles
        {
            get { return Set<Role>(); }
        }

        /// <summary>
        /// Gets the User entity set.
        /// </summary>
        public DbSet<User> Users
        {
            get { return Set<User>(); }
        }

        #endregion Security

        /// <summary>
        /// Gets the ApplicationConfiguration for this context.
        /// </summary>
        internal ApplicationConfiguration ApplicationConfiguration => applicationConfiguration;

        /// <summary>
        /// Gets the DataConfiguration for this context.
        /// </summary>
        internal DataConfiguration DataConfiguration => dataConfiguration;

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Saves all changes made in this context to the database with reformatted exceptions.
        /// </summary>
        /// <returns>
        /// The number of objects written to the underlying database.
        /// </returns>
        public override int SaveChanges()
        {
            try
            {
                // Only DbEntityValidationException is rewritten; update and concurrency failures
                // pass through unchanged.
                return base.SaveChanges();
            }
            catch (DbEntityValidationException e)
            {
                throw GetFormattedException(e);
            }
        }

        /// <summary>
        /// Asynchronously saves all changes made in this context to the database with reformatted exceptions.
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous save operation. 
        /// The task result contains the number of objects written to the underlying database.
        /// </returns>
        public override Task<int> SaveChangesAsync()
        {
            try
            {
                // The try only covers the synchronous start of the call. A validation exception
                // raised inside the returned task is not caught here and reaches the caller
                // unformatted.
                return base.SaveChangesAsync();
            }
            catch (DbEntityValidationException e)
            {
                throw GetFormattedException(e);
            }
        }

        /// <summary>
        /// Creates and returns the model.
        /// </summary>
        /// <param name="modelBuilder">
        /// The builder that defines the model for the context being created.
        /// </param>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Runs before the pluralizing convention is removed, so the method must not rely on
            // table names.
            HandleApplicationLogEntryModelCreation(modelBuilder);
            base.OnModelCreating(modelBuilder);
            // Tables take the singular entity name, for example Team rather than Teams; existing
            // migrations depend on this.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();

            // Cascade is turned off on paths where SQL Server would otherwise reject multiple
            // cascade paths or cycles. A Question or Answer can't be deleted while responses
            // reference it.
            modelBuilder.Entity<TeamAssessmentResponse>().HasRequired(x => x.Question).WithMany().WillCascadeOnDelete(false);
            modelBuilder.Entity<TeamAssessmentResponse>().HasOptional(x => x.Answer).WithMany().WillCascadeOnDelete(false);
            modelBuilder.Entity<Playbook>().HasRequired(x => x.Creator).WithMany().WillCascadeOnDelete(false);
            // Deleting the Owner deletes their playbooks. Deleting the Creator is blocked while
            // playbooks reference it.
            modelBuilder.Entity<Playbook>().HasRequired(x => x.Owner).WithMany().WillCascadeOnDelete(true);
            // One-to-zero-or-one: a playbook requires a team assessment, and deleting the
            // assessment deletes its playbook.
            modelBuilder.Entity<Playbook>().HasRequired(x => x.TeamAssessment).WithOptional(x => x.Playbook).WillCascadeOnDelete(true);
            modelBuilder.Entity<Commitment>().HasOptional(x => x.Question).WithMany().WillCascadeOnDelete(false);
            // Deleting a category deletes its commitments. Deleting a question leaves the
            // commitment, whose Question is optional and is not cascaded.
            modelBuilder.Entity<Commitment>().HasRequired(x => x.Category).WithMany().WillCascadeOnDelete(true);
            // Detected by the connection type name, so this works without referencing the Effort
            // assembly. Ordinal makes the match case-sensitive.
            if (Database.Connection.GetType().Name.StartsWith("Effort", StringComparison.Ordinal))
            {
                // Necessary because EF Interceptor doesn't support the SQL function used to evaluate Name in the Team entity.
                modelBuilder.Entity<Team>().Ignore(_ => _.Name);
            }
        }

        /// <summary>
        /// Handles the creating of the ApplicationLogEntry (Logging) entity.
        /// </summary>
        /// <param name="modelBuilder">
        /// The builder that defines the data context model.
        /// </param>
        private static void HandleApplicationLogEntryModelCreation(DbModelBuilder modelBuilder)
        {
        }

        #region Private Methods

        /// <summary>
        /// Reformats validation exception to give better validation information.
        /// </summary>
        /// <param name="ex">
        /// Original validation exception.
        /// </param>
        /// <returns>
        /// Reformatted validation exception.
        /// </returns>
        private DbEntityValidationException GetFormattedException(DbEntityValidationException ex)
        {
            // With verbose errors off, the original exception is rethrown unchanged.
            if (!applicationConfiguration.VerboseValidationErrorsEnabled)
            {
                return ex;
            }

            var formatted = new StringBuilder();
            foreach (var result in ex.EntityValidationErrors)
            {
                // One header per failing entity, then one tab-indented line per property error,
                // for example "\tName : The Name field is required.".
                formatted.AppendFormat("{0} failed validation \n", result.Entry.Entity.GetType());
                foreach (var error in result.ValidationErrors)
                {
                    formatted.AppendFormat("\t{0} : {1} \n", error.PropertyName, error.ErrorMessage);
                }
            }

            // The original is kept as InnerException. EntityValidationErrors on the new exception
            // is empty, so callers needing the structured errors must read the inner one.
            return new DbEntityValidationException("Entity validation failed -\n" + formatted, ex);
        }

        /// <summary>
        /// Initializes the context using the configuration values.
        /// </summary>
        private void InitializeContext()
        {
            // Lazy loading needs proxies, and proxy creation is off, so navigation properties load
            // only through Include or explicit loading.
            Configuration.LazyLoadingEnabled = true;
            Configuration.ProxyCreationEnabled = false;
            Configuration.AutoDetectChangesEnabled = true;
            Configuration.ValidateOnSaveEnabled = true;
            // C# null semantics: comparing against a null variable matches NULL columns, at the
            // cost of extra SQL.
            Configuration.UseDatabaseNullSemantics = false;

            // Migrations run only when both the environment is non-production and migration is
            // enabled. Production settings always skip this.
            if (!applicationConfiguration.EnvironmentIsProduction && dataConfiguration.MigrateDatabaseOnContextInitialization)
            {
                try
                {
                    // SetInitializer is global per context type, so each new context repeats this
                    // registration. The migration itself runs on first use of the database.
                    Database.SetInitializer(new MigrateDatabaseToLatestVersion<ApplicationDataContext, SOLLALIO.Galileo.Data.Migrations.Configuration>());
                }
                catch (Exception ex)
                {
                    LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, GetType().FullName, 1000, "Error setting SecurityDataContext initializer.", ex));
                    // "throw ex" resets the stack trace to this line.
                    throw ex;
                }
            }
        }

        #endregion Private Methods

        #endregion Public Methods
    }
}
