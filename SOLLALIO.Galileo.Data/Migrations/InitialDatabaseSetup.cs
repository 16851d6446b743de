/*
 * Creates the application log table with four single-column indexes on upgrade, and on rollback
 * drops those indexes and then the table.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class InitialDatabaseSetup : DbMigration
    {
        public override void Up()
        {
            // Source is capped at 128 characters, Application and Host at 255 and Message at 2000;
            // Application, Message, Updated and Created are the only nullable columns.
            CreateTable(
                "dbo.ApplicationLogEntries",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        EventId = c.Int(nullable: false),
                        Timestamp = c.DateTime(nullable: false),
                        Source = c.String(nullable: false, maxLength: 128),
                        Application = c.String(maxLength: 255),
                        Host = c.String(nullable: false, maxLength: 255),
                        Level = c.Int(nullable: false),
                        Message = c.String(maxLength: 2000),
                        Updated = c.DateTime(),
                        UpdatedBy = c.Int(nullable: false),
                        Created = c.DateTime(),
                        CreatedBy = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.EventId, name: "IX_ApplicationLogEntry_EventId")
                .Index(t => t.Timestamp, name: "IX_ApplicationLogEntry_Timestamp")
                .Index(t => t.Source, name: "IX_ApplicationLogEntry_Source")
                .Index(t => t.Level, name: "IX_ApplicationLogEntry_Level");
        }
        
        /// <summary>
        /// Drops the four indexes in reverse of their creation order, by the names Up gave them,
        /// before dropping the table itself.
        /// </summary>
        public override void Down()
        {
            DropIndex("dbo.ApplicationLogEntries", "IX_ApplicationLogEntry_Level");
            DropIndex("dbo.ApplicationLogEntries", "IX_ApplicationLogEntry_Source");
            DropIndex("dbo.ApplicationLogEntries", "IX_ApplicationLogEntry_Timestamp");
            DropIndex("dbo.ApplicationLogEntries", "IX_ApplicationLogEntry_EventId");
            // Removes the table and every logged row, so a rollback cannot bring that data back.
            DropTable("dbo.ApplicationLogEntries");
        }
    }
}
