/*
 * Makes dbo.Question.CategoryId required and adds cascade delete to its foreign key to
 * dbo.QuestionCategory. Down makes the column nullable again, without cascade.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class requirequestioncategory : DbMigration
    {
        public override void Up()
        {
            // The key and index depend on the column, so they are dropped before the alter and
            // rebuilt after it.
            DropForeignKey("dbo.Question", "CategoryId", "dbo.QuestionCategory");
            DropIndex("dbo.Question", new[] { "CategoryId" });
            // This fails if any existing question has a null CategoryId.
            AlterColumn("dbo.Question", "CategoryId", c => c.Int(nullable: false));
            CreateIndex("dbo.Question", "CategoryId");
            AddForeignKey("dbo.Question", "CategoryId", "dbo.QuestionCategory", "Id", cascadeDelete: true);
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.Question", "CategoryId", "dbo.QuestionCategory");
            DropIndex("dbo.Question", new[] { "CategoryId" });
            AlterColumn("dbo.Question", "CategoryId", c => c.Int());
            CreateIndex("dbo.Question", "CategoryId");
            AddForeignKey("dbo.Question", "CategoryId", "dbo.QuestionCategory", "Id");
        }
    }
}
