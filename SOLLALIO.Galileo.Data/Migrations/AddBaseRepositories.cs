/*
 * Renames the log table to a singular name on upgrade and back on rollback.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class AddBaseRepositories : DbMigration
    {
        public override void Up()
        {
            RenameTable(name: "dbo.ApplicationLogEntries", newName: "ApplicationLogEntry");
        }
        
        public override void Down()
        {
            // Restores the name that InitialDatabaseSetup's Down later refers to.
            RenameTable(name: "dbo.ApplicationLogEntry", newName: "ApplicationLogEntries");
        }
    }
}
