/*
 * Adds a nullable PlaybookId column to dbo.TeamAssessment and rebuilds the
 * Playbook-to-TeamAssessment foreign key with cascade delete, so deleting an assessment deletes
 * its playbook; Down reverses both.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class PlaybookTeamAssessment : DbMigration
    {
        public override void Up()
        {
            DropForeignKey("dbo.Playbook", "Id", "dbo.TeamAssessment");
            AddColumn("dbo.TeamAssessment", "PlaybookId", c => c.Int());
            AddForeignKey("dbo.Playbook", "Id", "dbo.TeamAssessment", "Id", cascadeDelete: true);
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.Playbook", "Id", "dbo.TeamAssessment");
            DropColumn("dbo.TeamAssessment", "PlaybookId");
            AddForeignKey("dbo.Playbook", "Id", "dbo.TeamAssessment", "Id");
        }
    }
}
