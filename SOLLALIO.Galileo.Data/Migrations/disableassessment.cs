/*
 * Adds a required IsEnabled flag to dbo.Assessment, and the default of true fills existing rows,
 * so assessments stay enabled after the upgrade.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class disableassessment : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Assessment", "IsEnabled", c => c.Boolean(nullable: false, defaultValue: true));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Assessment", "IsEnabled");
        }
    }
}
