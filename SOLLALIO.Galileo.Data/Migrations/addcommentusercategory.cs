/*
 * Renames the user/role join table to RoleUser and rebuilds its primary key with Role_Id first. It
 * adds a QuestionCategory table that questions can point to, a comment on each response and an
 * optional owner on each assessment. It also replaces Question.Sort with Order and
 * TeamAssessment.RawScore with Score. Down undoes these steps in reverse order.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class addcommentusercategory : DbMigration
    {
        public override void Up()
        {
            RenameTable(name: "dbo.UserRole", newName: "RoleUser");
            // DropPrimaryKey refers to the table by its new name, so it must come after the
            // rename.
            DropPrimaryKey("dbo.RoleUser");
            CreateTable(
                "dbo.QuestionCategory",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false),
                        Sort = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // CategoryId and OwnerId are nullable, so existing questions and assessments need no
            // category or owner.
            AddColumn("dbo.Question", "CategoryId", c => c.Int());
            AddColumn("dbo.Question", "Order", c => c.Int(nullable: false));
            AddColumn("dbo.TeamAssessmentResponse", "Comment", c => c.String());
            AddColumn("dbo.TeamAssessment", "OwnerId", c => c.Int());
            AddColumn("dbo.TeamAssessment", "Score", c => c.Double());
            AddPrimaryKey("dbo.RoleUser", new[] { "Role_Id", "User_Id" });
            CreateIndex("dbo.Question", "CategoryId");
            CreateIndex("dbo.TeamAssessment", "OwnerId");
            // With cascadeDelete false, a user or category that is still referenced here can't be
            // deleted.
            AddForeignKey("dbo.TeamAssessment", "OwnerId", "dbo.User", "Id", cascadeDelete: false);
            AddForeignKey("dbo.Question", "CategoryId", "dbo.QuestionCategory", "Id", cascadeDelete: false);
            // Sort and RawScore are dropped without their values being copied into Order and
            // Score.
            DropColumn("dbo.Question", "Sort");
            DropColumn("dbo.TeamAssessment", "RawScore");
        }
        
        public override void Down()
        {
            AddColumn("dbo.TeamAssessment", "RawScore", c => c.Double());
            AddColumn("dbo.Question", "Sort", c => c.Int(nullable: false));
            // Foreign keys are dropped before their indexes and before QuestionCategory, since a
            // table that is still referenced can't be dropped.
            DropForeignKey("dbo.Question", "CategoryId", "dbo.QuestionCategory");
            DropForeignKey("dbo.TeamAssessment", "OwnerId", "dbo.User");
            DropIndex("dbo.TeamAssessment", new[] { "OwnerId" });
            DropIndex("dbo.Question", new[] { "CategoryId" });
            DropPrimaryKey("dbo.RoleUser");
            DropColumn("dbo.TeamAssessment", "Score");
            DropColumn("dbo.TeamAssessment", "OwnerId");
            DropColumn("dbo.TeamAssessmentResponse", "Comment");
            DropColumn("dbo.Question", "Order");
            DropColumn("dbo.Question", "CategoryId");
            DropTable("dbo.QuestionCategory");
            AddPrimaryKey("dbo.RoleUser", new[] { "User_Id", "Role_Id" });
            RenameTable(name: "dbo.RoleUser", newName: "UserRole");
        }
    }
}
