/*
 * Makes Playbook.IsArchived required, with a default of false; Down returns it to a nullable
 * boolean without a default.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class archiveplaybookrequiredfield : DbMigration
    {
        public override void Up()
        {
            AlterColumn("dbo.Playbook", "IsArchived", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            AlterColumn("dbo.Playbook", "IsArchived", c => c.Boolean());
        }
    }
}
