/*
 * Creates the LogEvent table for log records, with an identity key and an index on Date; Down
 * removes that index before the table.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class addlogevent : DbMigration
    {
        public override void Up()
        {
            // ServerIP and ClientIP are required, so every insert must supply both; Message is
            // capped at 4000 characters, while the other string columns have no length limit set.
            CreateTable(
                "dbo.LogEvent",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Level = c.String(),
                        Source = c.String(),
                        Date = c.DateTime(nullable: false),
                        Message = c.String(maxLength: 4000),
                        SecurityFailure = c.Boolean(nullable: false),
                        ServerIP = c.String(nullable: false),
                        ClientIP = c.String(nullable: false),
                        Username = c.String(),
                        Logger = c.String(),
                        Thread = c.String(),
                        Exception = c.String(),
                        ExceptionDetail = c.String(),
                        CustomData = c.String(),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.Date, name: "IX_LogEvent_Date");
            
        }
        
        public override void Down()
        {
            // The named index is dropped first, undoing Up's steps in the opposite order.
            DropIndex("dbo.LogEvent", "IX_LogEvent_Date");
            DropTable("dbo.LogEvent");
        }
    }
}
