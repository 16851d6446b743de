/*
 * Adds an IsArchived flag to Playbook as a nullable column, so existing rows start as null; Down
 * drops the column.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class archiveplaybook : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Playbook", "IsArchived", c => c.Boolean());
        }
        
        public override void Down()
        {
            DropColumn("dbo.Playbook", "IsArchived");
        }
    }
}
