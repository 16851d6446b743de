/*
 * Tightens the assessment schema and can revert it. Up adds Instructions and Info text columns,
 * gives Assessment.Name and Team.Name length limits, and makes RawScore a plain nullable double.
 * It also adds unique indexes on names, on each team/assessment pair and on each
 * assessment-response pair. Down drops every index Up created, restores the earlier column
 * definitions and recreates the four single-column indexes that Up began by dropping.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AssessmentRequiredAttributes : DbMigration
    {
        public override void Up()
        {
            // The four single-column foreign-key indexes are dropped here and recreated after the
            // clustered composite indexes below.
            DropIndex("dbo.TeamAssessmentResponse", new[] { "TeamAssessmentId" });
            DropIndex("dbo.TeamAssessmentResponse", new[] { "QuestionId" });
            DropIndex("dbo.TeamAssessment", new[] { "TeamId" });
            DropIndex("dbo.TeamAssessment", new[] { "AssessmentId" });
            AddColumn("dbo.Assessment", "Instructions", c => c.String());
            AddColumn("dbo.Team", "Info", c => c.String());
            // SQL Server can't use a max-length string as an index key, so both Name columns get a
            // length before their unique indexes are created. Existing names longer than 100 or 50
            // characters, or duplicate names, make this migration fail.
            AlterColumn("dbo.Assessment", "Name", c => c.String(nullable: false, maxLength: 100));
            AlterColumn("dbo.TeamAssessment", "RawScore", c => c.Double());
            AlterColumn("dbo.Team", "Name", c => c.String(nullable: false, maxLength: 50, unicode: false));
            CreateIndex("dbo.Assessment", "Name", unique: true);
            // This index has an explicit name, so Down drops it by that name. The TeamAssessment
            // composite index keeps the default name built from its columns.
            CreateIndex("dbo.TeamAssessmentResponse", new[] { "TeamAssessmentId", "QuestionId" }, unique: true, name: "IX_TeamAssessId_QuestionId", clustered: true);
            CreateIndex("dbo.TeamAssessmentResponse", "TeamAssessmentId");
            CreateIndex("dbo.TeamAssessmentResponse", "QuestionId");
            CreateIndex("dbo.TeamAssessment", "TeamId");
            CreateIndex("dbo.TeamAssessment", new[] { "TeamId", "AssessmentId" }, unique: true, clustered: true);
            CreateIndex("dbo.TeamAssessment", "AssessmentId");
            CreateIndex("dbo.Team", "Name", unique: true);
        }
        
        public override void Down()
        {
            DropIndex("dbo.Team", new[] { "Name" });
            DropIndex("dbo.TeamAssessment", new[] { "AssessmentId" });
            DropIndex("dbo.TeamAssessment", new[] { "TeamId", "AssessmentId" });
            DropIndex("dbo.TeamAssessment", new[] { "TeamId" });
            DropIndex("dbo.TeamAssessmentResponse", new[] { "QuestionId" });
            DropIndex("dbo.TeamAssessmentResponse", new[] { "TeamAssessmentId" });
            DropIndex("dbo.TeamAssessmentResponse", "IX_TeamAssessId_QuestionId");
            DropIndex("dbo.Assessment", new[] { "Name" });
            AlterColumn("dbo.Team", "Name", c => c.String(nullable: false));
            AlterColumn("dbo.TeamAssessment", "RawScore", c => c.Double(defaultValue: -1));
            AlterColumn("dbo.Assessment", "Name", c => c.String(nullable: false));
            DropColumn("dbo.Team", "Info");
            DropColumn("dbo.Assessment", "Instructions");
            CreateIndex("dbo.TeamAssessment", "AssessmentId");
            CreateIndex("dbo.TeamAssessment", "TeamId");
            CreateIndex("dbo.TeamAssessmentResponse", "QuestionId");
            CreateIndex("dbo.TeamAssessmentResponse", "TeamAssessmentId");
        }
    }
}
