/*
 * Adds and removes the Commitment table as a schema migration: Up builds it with its keys and
 * indexes, and Down takes them apart in reverse order so the database returns to its prior shape.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Playbookcommitments : DbMigration
    {
        public override void Up()
        {
            // Only CategoryId is a required link and it cascades, so deleting a QuestionCategory
            // row deletes its commitments; QuestionId and Playbook_Id accept null, so a commitment
            // can exist without a question or playbook.
            CreateTable(
                "dbo.Commitment",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CategoryId = c.Int(nullable: false),
                        CreatedOn = c.DateTime(nullable: false),
                        CreatedBy = c.String(),
                        ModifiedOn = c.DateTime(),
                        ModifiedBy = c.String(nullable: false, maxLength: 200),
                        QuestionId = c.Int(),
                        audit_history_id = c.Int(nullable: false),
                        Playbook_Id = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.QuestionCategory", t => t.CategoryId, cascadeDelete: true)
                .ForeignKey("dbo.Question", t => t.QuestionId)
                .ForeignKey("dbo.Playbook", t => t.Playbook_Id)
                .Index(t => t.CategoryId)
                .Index(t => t.QuestionId)
                .Index(t => t.Playbook_Id);
        }
        
        public override void Down()
        {
            // Foreign keys are dropped first, then the indexes on the same columns, then the
            // table, the reverse of how Up added them.
            DropForeignKey("dbo.Commitment", "Playbook_Id", "dbo.Playbook");
            DropForeignKey("dbo.Commitment", "QuestionId", "dbo.Question");
            DropForeignKey("dbo.Commitment", "CategoryId", "dbo.QuestionCategory");
            DropIndex("dbo.Commitment", new[] { "Playbook_Id" });
            DropIndex("dbo.Commitment", new[] { "QuestionId" });
            DropIndex("dbo.Commitment", new[] { "CategoryId" });
            DropTable("dbo.Commitment");
        }
    }
}
