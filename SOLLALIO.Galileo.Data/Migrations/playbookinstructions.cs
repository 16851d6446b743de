/*
 * Adds a nullable string column PlaybookInstructions to dbo.Assessment. Down drops the column
 * together with its data.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class playbookinstructions : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Assessment", "PlaybookInstructions", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.Assessment", "PlaybookInstructions");
        }
    }
}
