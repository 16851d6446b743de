/*
 * Defines the Entity Framework context for invoice, expense, security and reporting data. Each
 * IDbSet exposes a table or a database view, and OnModelCreating maps the entities to their table
 * and view names, column types, lengths and decimal precisions. Four async methods each run a
 * stored procedure with named SqlParameters and return the first value of its result. The static
 * constructor turns off database initialization, so EF never creates or checks the schema and the
 * database must already match this mapping. Model building also registers two context assemblers
 * with the framework's application configuration.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Linq;
using System.Threading.Tasks;
using SOLLALIO.Framework.Configuration;
using SOLLALIO.Framework.Data;
using SOLLALIO.Framework.Verticals.Core.Entity.Configuration;
using SOLLALIO.Galileo.Config;
using SOLLALIO.Galileo.Data.AceMobile;
using SOLLALIO.Galileo.Data.Configuration;
using SOLLALIO.Galileo.Data.DocumentStorageServices;
using SOLLALIO.Galileo.Data.MasterData;
using SOLLALIO.Galileo.Data.Placeholders;
using SOLLALIO.Galileo.Data.Reporting;
using SOLLALIO.Galileo.Data.Repositories;
using SOLLALIO.Galileo.Data.Security;
using SOLLALIO.Galileo.Data.SubscriptionServices;
using SOLLALIO.Galileo.Entity;
using SOLLALIO.Galileo.Entity.AceMobile;
using SOLLALIO.Galileo.Entity.Configuration;
using SOLLALIO.Galileo.Entity.DocumentStorageServices;
using SOLLALIO.Galileo.Entity.MasterData;
using SOLLALIO.Galileo.Entity.Reporting;
using SOLLALIO.Galileo.Entity.Security;
using SOLLALIO.Galileo.Entity.SubscriptionServices;
using SOLLALIO.Galileo.Entity.Verticals.Entity.Ap;
using SOLLALIO.Galileo.Entity.Verticals.Entity.Ap.Notifications;
using SOLLALIO.Galileo.Entity.Verticals.Entity.Ap.Types;
using SOLLALIO.Galileo.Entity.Verticals.Entity.Zoom;

// Note: The default connection string & DB is set in app config, which is referenced by this class in base constructor; however, you need two steps to make this work:
//      1. Make the migrations project the start-up project so packages can be installed for that project
//      2. Set default project a startup project in "Package Manager Console". You will get default connect error otherwise.
//      See http://blogs.msdn.com/b/adonet/archive/2012/03/30/ef-4-3-code-based-migrations-walkthrough.aspx Part 3 Walkthrough bullet 2

namespace SOLLALIO.Galileo.Data
{
    public partial class ApplicationDataContext : DataContext
    {
        /// <summary>
        /// The parameterless constructor passes this name to the base DataContext constructor, so
        /// renaming it changes which configured connection the context opens.
        /// </summary>
        public const string ConnectionStringName = "DefaultConnection";
        /// <summary>
        /// These three entities have their byte-sized properties stored as tinyint columns in
        /// OnModelCreating.
        /// </summary>
        public IDbSet<Playbook> Playbooks { get; set; }
        public IDbSet<Feedback> Feedbacks { get; set; }
        public IDbSet<Commitment> Commitments { get; set; }

        public IDbSet<LegalEntity> LegalEntities { get; set; }
        public IDbSet<BusinessGroup> BusinessGroups { get; set; }
        public IDbSet<BusinessEntity> BusinessEntities { get; set; }
        public IDbSet<BusinessAgent> BusinessAgents { get; set; }
        public IDbSet<CostCenter> CostCenters { get; set; }

        /// <summary>
        /// Users and roles are read from and written to the NsoSecurityUsers and NsoSecurityRoles
        /// tables, not the default pluralized names.
        /// </summary>
        public IDbSet<User> Users { get; set; }
        public IDbSet<Role> Roles { get; set; }

        public IDbSet<Report> Reports { get; set; }
        public IDbSet<ReportView> ReportViews { get; set; }
        public IDbSet<Dashboard> Dashboards { get; set; }
        public IDbSet<Placeholder> Placeholders { get; set; }

        // Subscription Service
        public IDbSet<SubscribedEmailAlert> SubscribedEmailAlerts { get; set; }
        public IDbSet<SubscribedReport> SubscribedReports { get; set; }

        // Configuration
        public IDbSet<SOLLALIO.Galileo.Entity.Keyword> Keywords { get; set; }

        /// <summary>
        /// Countries, currency codes, states, agent types and address types get no mapping below,
        /// so they use EF's default table names.
        /// </summary>
        public IDbSet<Country> Countries { get; set; }
        public IDbSet<SOLLALIO.Galileo.Entity.CurrencyCode> CurrencyCodes { get; set; }
        public IDbSet<State> States { get; set; }
        public IDbSet<BusinessAgentType> BusinessAgentTypes { get; set; }
        public IDbSet<AddressType> AddressTypes { get; set; }
        public IDbSet<AuditLog> AuditLogs { get; set; }

        public IDbSet<ApConfiguration> ApConfigurations { get; set; }
        public IDbSet<Invoice> Invoices { get; set; }
        public IDbSet<InvoiceReceiptStatus> InvoiceReceiptStatuses { get; set; }
        public IDbSet<NotificationDefinition> NotificationDefinitions { get; set; }
        public IDbSet<ScheduledNotification> ScheduledNotifications { get; set; }
        public IDbSet<UserChartSetting> UserChartSettings { get; set; }
        public IDbSet<InvoiceVarianceLineItem> InvoiceVarianceLineItems { get; set; }
        public IDbSet<InvoiceVariance> InvoiceVariances { get; set; }
        public IDbSet<ApCancellationReason> ApCancellationReasons { get; set; }
        public IDbSet<InvoiceActionReason> InvoiceActionReasons { get; set; }
        /// <summary>
        /// Backed by the vwMissingReceiptsInfoData view, not by a table.
        /// </summary>
        public IDbSet<MissingReceiptsInfo> MissingReceiptsInfoData { get; set; }

        // Zoom
        public IDbSet<ExpenseReceipt> ExpenseReceipts { get; set; }
        public IDbSet<ExpenseReceiptStatus> ExpenseReceiptStatuses { get; set; }
        public IDbSet<ExpenseVariance> ExpenseVariances { get; set; }
        public IDbSet<ExpenseVarianceLineItem> ExpenseVarianceLineItems { get; set; }
        /// <summary>
        /// From here on, most of these sets are mapped onto views with a "vw" prefix, and EF
        /// queries them like tables.
        /// </summary>
        public IDbSet<EmployeeMobileStats> EmployeeMobileStats { get; set; }
        public IDbSet<EmployeeCountryStats> EmployeeCountryStats { get; set; }
        public IDbSet<CashRequest> CashRequests { get; set; }
        public IDbSet<ExceptionsForNonCashRequestByCountry> ExceptionsForNonCashRequestByCountries { get; set; }
        public IDbSet<UncaptureReceiptsReport> UncaptureReceiptsReports { get; set; }
        public IDbSet<UncaptureReceiptsByDateReport> UncaptureReceiptsByDateReports { get; set; }
        public IDbSet<UncaptureReceiptsByBusinessGroup> UncaptureReceiptsByBusinessGroups { get; set; }
        public IDbSet<UncaptureReceiptsByTravelsReport> UncaptureReceiptsByTravelsReports { get; set; }
        public IDbSet<UncaptureReceiptsByDayOfTheWeekReport> UncaptureReceiptsByDayOfTheWeekReports { get; set; }
        public IDbSet<OutstandingWorkItemWithComment> OutstandingWorkItemWithComments { get; set; }
        public IDbSet<OutstandingCashRequestByAdvanceType> OutstandingCashRequestByAdvanceTypes { get; set; }
        public IDbSet<OutstandingCashRequestByCountry> OutstandingCashRequestByCountries { get; set; }
        public IDbSet<OutstandingCashRequestByExpenseAdvanceType> OutstandingCashRequestByExpenseAdvanceTypes { get; set; }
        /// <summary>
        /// This entity's key is declared explicitly as ApplicationConfigurationId in
        /// OnModelCreating.
        /// </summary>
        public IDbSet<ApplicationConfiguration> ApplicationConfigurations { get; set; }
        public IDbSet<ApplicationConfigurationSetting> ApplicationConfigurationSettings { get; set; }
        /// <summary>
        /// Mapped to the BusinessActivitySubLog table, a name unrelated to the set name.
        /// </summary>
        public IDbSet<ActivitySublogId> ActivitySublogIds { get; set; }
        public IDbSet<OutstandingSTRItemsFinancialImpact> OutstandingSTRItemsFinancialImpacts { get; set; }
        public IDbSet<OutstandingWorkItemsBySLAStatus> OutstandingWorkItemsBySLAStatuses { get; set; }
        public IDbSet<OutstandingDirectBookInvoiceByLegalEntity> OutstandingDirectBookInvoiceByLegalEntities { get; set; }
        public IDbSet<OutstandingDirectBookInvoiceByStaleness> OutstandingDirectBookInvoiceByStalenesses { get; set; }
        public IDbSet<DirectBookInvoiceByCurrency> DirectBookInvoiceByCurrencies { get; set; }
        public IDbSet<OutstandingWorkItemsByAging> OutstandingWorkItemsByAgings { get; set; }
        public IDbSet<OutstandingWorkItemsByApprover> OutstandingWorkItemsByApprovers { get; set; }
        public IDbSet<ApStatistics> ApStatistics { get; set; }
        public IDbSet<SecurityRoleDocument> SecurityRoleDocuments { get; set; }
        public IDbSet<OutstandingExpenseByCondition> OutstandingExpenseByConditions { get; set; }
        public IDbSet<UploadedFile> UploadedFiles { get; set; }


        static ApplicationDataContext()
        {
            // Disable EF initializer, otherwise following exception may occur (http://stackoverflow.com/questions/7535485/entityframework-4-view-causes-the-context-has-changed-since-the-database-was/7549147#7549147):
            // "System.InvalidOperationException: An exception occurred while initializing the database. See the InnerException for details. >>
            // System.InvalidOperationException: The context has changed since the database was created. Consider using Code First Migrations 
            // to update the database(http://go.microsoft.com/fwlink/?LinkId=238269).
            Database.SetInitializer<ApplicationDataContext>(null);
        }

        /// <summary>
        /// Creates a context using the connection string and database name from the app config
        /// </summary>
        public ApplicationDataContext() : base(ConnectionStringName) { }

        /// <summary>
        /// Explicitly sets the connection string and database name to be used
        /// </summary>
        /// <param name="connectionString"></param>
        public ApplicationDataContext(string connectionString)
            : base(connectionString)
        {

        }

        /// <summary>
        ///  This function calls "SP_EnableControlledOperationExpenseRequestOnActivity" stored Procedure.
        /// </summary>
        /// <param name="id1">The ID1.</param>
        /// <param name="businessActivityConfigId">The business activity configuration identifier.</param>
        /// <returns>Returns 1 if trigger defined for "Expense Request Controlled Operation -Update Financial Limit",otherwise returns 0</returns>
        public async Task<int> EnableControlledOperationExpenseRequestOnActivityAsync(string id1, int businessActivityConfigId)
        {
            // Each SqlParameter name must match a placeholder in the command text ("ID1" binds to
            // @ID1). Because businessActivityConfigId is a variable and not the literal 0, this
            // binds to the (string, object) constructor, so a value of 0 is sent as a value.
            var id1Parameter = new System.Data.SqlClient.SqlParameter("ID1", id1);
            var businessActivityConfigIdParameter = new System.Data.SqlClient.SqlParameter("BusinessActivityConfigID", businessActivityConfigId);
            // The procedure name without EXEC works only because SQL Server accepts it as the
            // first statement of the batch. SqlQuery<int> maps the first column of each row, and
            // FirstOrDefaultAsync yields 0 when the procedure returns no rows.
            return await this.Database.SqlQuery<int>("SP_EnableControlledOperationExpenseRequestOnActivity @ID1, @BusinessActivityConfigID", id1Parameter, businessActivityConfigIdParameter).FirstOrDefaultAsync();
        }

        /// <summary>
        /// This function calls "SP_GetDirectManagerByAdvanceType" stored Procedure.
        /// </summary>
        /// <param name="id1">The ID1.</param>
        /// <param name="advanceClassification">The advance classification</param>
        /// <returns>Returns Employee Supervisor's Login ID</returns>
        public async Task<string> GetDirectManagerByAdvanceTypeAsync(string id1, string advanceClassification)
        {
            var id1Parameter = new System.Data.SqlClient.SqlParameter("STAFF_ID", id1);
            var advanceClassificationParameter = new System.Data.SqlClient.SqlParameter("ADVANCE_CLASSIFICATION", advanceClassification);
            // With no rows returned, FirstOrDefaultAsync gives null, so callers must handle a null
            // login ID.
            return await this.Database.SqlQuery<string>("SP_GetDirectManagerByAdvanceType @STAFF_ID, @ADVANCE_CLASSIFICATION", id1Parameter, advanceClassificationParameter).FirstOrDefaultAsync();
        }

        /// <summary>
        /// This function calls "SP_GetFinancialApprovalLimitByAdvanceType" stored procedure
        /// </summary>
        /// <param name="approverId">The approver identifier.</param>
        /// <param name="advanceClassification">The Advance Classification</param>
        /// <returns>Returns the Financial Limit defined for  Advance Type</returns>
        public async Task<decimal?> GetFinApprLimitByAdvanceTypeAsync(string approverId, string advanceClassification)
        {
            var approverIdParameter = new System.Data.SqlClient.SqlParameter("APPROVER_ID", approverId);
            var advanceClassificationParameter = new System.Data.SqlClient.SqlParameter("ADVANCE_CLASSIFICATION", advanceClassification);
            // The nullable element type lets a NULL result column come back as null rather than
            // failing. An empty result also gives null, so callers cannot tell "no limit row" from
            // "limit is NULL".
            return await this.Database.SqlQuery<decimal?>("SP_GetFinancialApprovalLimitByAdvanceType @APPROVER_ID, @ADVANCE_CLASSIFICATION", approverIdParameter, advanceClassificationParameter).FirstOrDefaultAsync();
        }

        /// <summary>
        /// This function calls "SP_UpdateExpenseVariance" stored procedure
        /// </summary>
        /// <param name="id1">The ID1.</param>
        /// <param name="businessActivityConfigId">The Business Activity Configuration Id</param>
        /// <returns>Returns Always True</returns>
        public async System.Threading.Tasks.Task<bool> UpdateExpenseVarianceAsync(string id1, int businessActivityConfigId)
        {
            var id1Parameter = new System.Data.SqlClient.SqlParameter("ID1", id1);
            var businessActivityConfigIdParameter = new System.Data.SqlClient.SqlParameter("BUSINESS_ACTIVITY_CONFIG_ID", businessActivityConfigId);
            // The result is the procedure's first bit column read as bool. If the procedure
            // returns no rows, FirstOrDefaultAsync yields false.
            return await this.Database.SqlQuery<bool>("SP_UpdateExpenseVariance @ID1, @BUSINESS_ACTIVITY_CONFIG_ID", id1Parameter, businessActivityConfigIdParameter).FirstOrDefaultAsync();
        }

        #region Search helpers

        /// <summary>
        /// EF builds the model once per context type and caches it, so this runs on first use of
        /// the context and not on every construction.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Required for EF testing
            modelBuilder.Conventions.Remove<ManyToManyCascadeDeleteConvention>();

            // tinyint holds one byte, so these three properties must stay within 0 to 255.
            modelBuilder.Entity<Playbook>().Property(p => p.QueueItemType).HasColumnType("tinyint");
            modelBuilder.Entity<Feedback>().Property(p => p.Rating).HasColumnType("tinyint");
            modelBuilder.Entity<Commitment>().Property(p => p.Status).HasColumnType("tinyint");

            //  Users and roles
            modelBuilder.Entity<User>().ToTable("NsoSecurityUsers");
            // The property is named by a string, so renaming PasswordHash on User is not caught by
            // the compiler and would break this mapping.
            modelBuilder.Entity<User>().Property("PasswordHash").HasColumnName("Password");
            modelBuilder.Entity<Role>().ToTable("NsoSecurityRoles");

            // Documents
            modelBuilder.Entity<Document>().Property(d => d.ItemId).HasColumnName("ExternalReferenceNumber");
            // Document properties are stored under other column names, for example Size in Length
            // and Description in Extension. Queries written in raw SQL must use the column names.
            modelBuilder.Entity<Document>().Property(d => d.Location).HasColumnName("ExternalSystemId");
            modelBuilder.Entity<Document>().Property(d => d.Context).HasColumnName("InternalSystemId");
            modelBuilder.Entity<Document>().Property(d => d.ContentType).HasColumnName("Type");
            modelBuilder.Entity<Document>().Property(d => d.Size).HasColumnName("Length");
            modelBuilder.Entity<Document>().Property(d => d.Description).HasColumnName("Extension");

            // Documents
            modelBuilder.Entity<Document>().Property(d => d.ItemId).HasColumnName("ExternalReferenceNumber");
            modelBuilder.Entity<Document>().Property(d => d.Location).HasColumnName("ExternalSystemId");
            modelBuilder.Entity<Document>().Property(d => d.Context).HasColumnName("InternalSystemId");
            modelBuilder.Entity<Document>().Property(d => d.ContentType).HasColumnName("Type");
            modelBuilder.Entity<Document>().Property(d => d.Size).HasColumnName("Length");
            // ApConfiguration lives in APConfiguration, and its two code columns are non-Unicode
            // (varchar) and at most two characters wide.
            modelBuilder.Entity<ApConfiguration>().ToTable("APConfiguration");
            // CountryCode is required (NOT NULL), while StateCode below may be null.
            modelBuilder.Entity<ApConfiguration>().Property(w => w.CountryCode).IsRequired().IsUnicode(false).HasMaxLength(2);
            modelBuilder.Entity<ApConfiguration>().Property(w => w.StateCode).IsUnicode(false).HasMaxLength(2);

            // This convention gives every decimal and nullable decimal column precision 18 with 16
            // digits after the point, which leaves only 2 integer digits. A value such as 123.5
            // does not fit, so larger amounts need their own column type, as the Money mappings
            // below provide.
            modelBuilder.Properties<decimal>().Configure(p => p.HasPrecision(18, 16));
            modelBuilder.Properties<decimal?>().Configure(p => p.HasPrecision(18, 16));
            // Explicit ToTable calls override EF's pluralizing convention. For example,
            // UserChartSetting below would otherwise map to UserChartSettings.
            modelBuilder.Entity<AuditLog>().ToTable("AuditLog");

            //Register Context Assembler
            SOLLALIO.Framework.ApplicationContext.Configuration.RegisterContextAssembler(new Guid("A3832F06-E53A-4DF5-8FE2-78D4D0634512"), new LegalEntityContextAssembler());
            // Both registrations run during model building, so they take effect when the first
            // context instance builds its model, keyed by the two fixed GUIDs.
            SOLLALIO.Framework.ApplicationContext.Configuration.RegisterContextAssembler(new Guid("FE9D7BEC-9DE0-4F90-83BC-B0A143A8B812"), new BusinessGroupContextAssembler());

            modelBuilder.Entity<ApStatistics>().ToTable("ApStatistics");
            modelBuilder.Entity<UserChartSetting>().ToTable("UserChartSetting");
            modelBuilder.Entity<InvoiceVariance>().ToTable("InvoiceVariances");
            modelBuilder.Entity<ApCancellationReason>().ToTable("ApCancellationReason");

            // VarianceTypes is limited to 150 characters. ExpenseVariance gets the same limit
            // below.
            modelBuilder.Entity<InvoiceVariance>().Property(w => w.VarianceTypes).HasMaxLength(150);

            modelBuilder.Entity<InvoiceActionReason>().ToTable("InvoiceActionReason");

            // SQL money stores four decimal places, so OriginalAmount is not bound by the 18,16
            // decimal convention above.
            modelBuilder.Entity<Invoice>().Property(w => w.OriginalAmount).HasColumnType("Money");
            modelBuilder.Entity<Invoice>().Property(w => w.MissingReceiptsInfo).HasMaxLength(100);
            modelBuilder.Entity<OutstandingSTRItemsFinancialImpact>().Property(w => w.OriginalAmount).HasColumnType("Money");
            // Precision 3 with scale 2 allows values from -9.99 to 9.99, for example 0.85.
            modelBuilder.Entity<ApConfiguration>().Property(w => w.TAConfidenceLevel).HasPrecision(3, 2);

            // Zoom

            modelBuilder.Entity<ExpenseReceiptStatus>().ToTable("ExpenseReceiptStatus");
            modelBuilder.Entity<ExpenseVariance>().ToTable("ExpenseVariances");
            modelBuilder.Entity<ExpenseVariance>().Property(w => w.VarianceTypes).HasMaxLength(150);
            // Expense receipt amounts use money like invoice amounts, and AttachmentUrl is capped
            // at 500 characters.
            modelBuilder.Entity<ExpenseReceipt>().Property(w => w.OriginalAmount).HasColumnType("Money");
            modelBuilder.Entity<ExpenseReceipt>().Property(w => w.AttachmentUrl).HasMaxLength(500);
            // These two statistics entities are read from views that produce counts.
            modelBuilder.Entity<EmployeeMobileStats>().ToTable("vwEmployeeMobileCount");
            modelBuilder.Entity<EmployeeCountryStats>().ToTable("vwEmployeeCountryCount");
            modelBuilder.Entity<CashRequest>().ToTable("CashRequests");
            // CashRequest carries the same 100-character MissingReceiptsInfo limit as Invoice.
            modelBuilder.Entity<CashRequest>().Property(w => w.MissingReceiptsInfo).HasMaxLength(100);
            modelBuilder.Entity<ExceptionsForNonCashRequestByCountry>().ToTable("vwExceptionsForNonCashRequestByCountry");
            // The uncaptured-receipt report entities each map to their own view, split by date,
            // business group, travels and day of the week.
            modelBuilder.Entity<UncaptureReceiptsReport>().ToTable("vwUncapturedReceipts");
            modelBuilder.Entity<UncaptureReceiptsByDateReport>().ToTable("vwUncapturedReceiptsByDate");
            modelBuilder.Entity<UncaptureReceiptsByBusinessGroup>().ToTable("vwUncapturedReceiptsByBusinessGroup");
            modelBuilder.Entity<UncaptureReceiptsByTravelsReport>().ToTable("vwUncapturedReceiptsByTravels");
            modelBuilder.Entity<UncaptureReceiptsByDayOfTheWeekReport>().ToTable("vwUncapturedReceiptsByDayOfTheWeek");
            // The outstanding cash request report entities read from views named "STR" and
            // "Expense", not "CashRequest", so the set names and the view names differ.
            modelBuilder.Entity<OutstandingCashRequestByAdvanceType>().ToTable("vwOutstandingSTRByAdvanceType");
            modelBuilder.Entity<OutstandingCashRequestByCountry>().ToTable("vwOutstandingSTRByCountry");
            modelBuilder.Entity<OutstandingCashRequestByExpenseAdvanceType>().ToTable("vwOutstandingExpenseByAdvanceType");
            modelBuilder.Entity<ApplicationConfiguration>().ToTable("ApplicationConfiguration");
            modelBuilder.Entity<ApplicationConfigurationSetting>().ToTable("ApplicationConfigurationSetting");
            // ActivitySublogIds maps to BusinessActivitySubLog, a name that does not follow the
            // set or entity name.
            modelBuilder.Entity<ActivitySublogId>().ToTable("BusinessActivitySubLog");            
            modelBuilder.Entity<OutstandingWorkItemWithComment>().ToTable("vwOutstandingWorkItemWithComment");
            modelBuilder.Entity<OutstandingSTRItemsFinancialImpact>().ToTable("vwOutstandingSTRItemsFinancialImpact");
            modelBuilder.Entity<OutstandingWorkItemsBySLAStatus>().ToTable("vwOutstandingWorkItemsBySLAStatus");            
            // The view name shortens LegalEntity to "LE", so it differs from the entity name.
            modelBuilder.Entity<OutstandingDirectBookInvoiceByLegalEntity>().ToTable("vwOutstandingDirectBookInvoiceByLE");
            modelBuilder.Entity<OutstandingDirectBookInvoiceByStaleness >().ToTable("vwOutstandingDirectBookInvoiceByStaleness");
            modelBuilder.Entity<DirectBookInvoiceByCurrency>().ToTable("vwDirectBookInvoicesByCurrency");
            modelBuilder.Entity<OutstandingWorkItemsByAging>().ToTable("vwOutstandingWorkItemsByAging");
            modelBuilder.Entity<OutstandingWorkItemsByApprover>().ToTable("vwOutstandingWorkItemsByApprover");
            modelBuilder.Entity<OutstandingExpenseByCondition>().ToTable("vwOutstandingExpenseByConditions");
            // These four ID properties are left out of the model. EF neither reads them from the
            // view nor writes them, so they keep their default values on queried objects.
            modelBuilder.Entity<OutstandingExpenseByCondition>().Ignore(w => w.BusinessEntityId);
            modelBuilder.Entity<OutstandingExpenseByCondition>().Ignore(w => w.LegalEntityId);
            modelBuilder.Entity<OutstandingExpenseByCondition>().Ignore(w => w.BusinessGroupId);
            modelBuilder.Entity<OutstandingExpenseByCondition>().Ignore(w => w.BusinessActivityConfigId);
            modelBuilder.Entity<InvoiceVarianceLineItem>().ToTable("InvoiceVarianceLineItems");
            modelBuilder.Entity<ExpenseVarianceLineItem>().ToTable("ExpenseVarianceLineItems");
            modelBuilder.Entity<OutstandingWorkItemWithComment>().ToTable("vwOutstandingWorkItemWithComment");
            modelBuilder.Entity<MissingReceiptsInfo>().ToTable("vwMissingReceiptsInfoData");
            // The key is stated explicitly rather than left to EF's key discovery.
            modelBuilder.Entity<ApplicationConfiguration>().HasKey(w => w.ApplicationConfigurationId);
            modelBuilder.Entity<UploadedFile>().ToTable("UploadedFiles");
            // The staleness report amount uses money like the other OriginalAmount columns.
            modelBuilder.Entity<OutstandingDirectBookInvoiceByStaleness>().Property(w => w.OriginalAmount).HasColumnType("Money");
        }
        #endregion
    }
}
