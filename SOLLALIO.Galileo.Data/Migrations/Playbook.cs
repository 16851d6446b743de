/*
 * Creates the dbo.Playbook table on upgrade and removes it on downgrade. Its Id is both the
 * primary key and a foreign key to dbo.TeamAssessment, so each playbook shares its key with one
 * existing assessment row. Id has no identity setting, so inserts must supply it.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Playbook : DbMigration
    {
        public override void Up()
        {
            // Deleting a user cascades to the playbooks they own, but a user still referenced as
            // creator cannot be deleted.
            CreateTable(
                "dbo.Playbook",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        CreateDate = c.DateTime(nullable: false),
                        CreatorId = c.Int(nullable: false),
                        UpdateDate = c.DateTime(nullable: false),
                        OwnerId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.User", t => t.CreatorId)
                .ForeignKey("dbo.User", t => t.OwnerId, cascadeDelete: true)
                .ForeignKey("dbo.TeamAssessment", t => t.Id)
                .Index(t => t.Id)
                .Index(t => t.CreatorId)
                .Index(t => t.OwnerId);
            
        }
        
        public override void Down()
        {
            // Constraints are dropped first, reversing Up, so the indexes and table can then go.
            DropForeignKey("dbo.Playbook", "Id", "dbo.TeamAssessment");
            DropForeignKey("dbo.Playbook", "OwnerId", "dbo.User");
            DropForeignKey("dbo.Playbook", "CreatorId", "dbo.User");
            DropIndex("dbo.Playbook", new[] { "OwnerId" });
            DropIndex("dbo.Playbook", new[] { "CreatorId" });
            DropIndex("dbo.Playbook", new[] { "Id" });
            DropTable("dbo.Playbook");
        }
    }
}
