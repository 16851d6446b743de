/*
 * Turns the clustered TeamId and AssessmentId index on TeamAssessment into a non-unique one,
 * allowing repeated rows per pair.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Multipleassessmentattempts : DbMigration
    {
        public override void Up()
        {
            DropIndex("dbo.TeamAssessment", new[] { "TeamId", "AssessmentId" });
            CreateIndex("dbo.TeamAssessment", new[] { "TeamId", "AssessmentId" }, clustered: true);
        }
        
        public override void Down()
        {
            DropIndex("dbo.TeamAssessment", new[] { "TeamId", "AssessmentId" });
            // Recreating the index as unique fails if duplicate pairs were added after Up ran.
            CreateIndex("dbo.TeamAssessment", new[] { "TeamId", "AssessmentId" }, unique: true, clustered: true);
        }
    }
}
