/*
 * Turns Commitment's optional Playbook_Id link into a required PlaybookId foreign key with cascade
 * delete; Down restores the optional column without cascade.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class requirecommitmentplaybook : DbMigration
    {
        public override void Up()
        {
            // The foreign key and index must go before the column can be renamed and altered; both
            // are rebuilt on the new name afterwards.
            DropForeignKey("dbo.Commitment", "Playbook_Id", "dbo.Playbook");
            DropIndex("dbo.Commitment", new[] { "Playbook_Id" });
            RenameColumn(table: "dbo.Commitment", name: "Playbook_Id", newName: "PlaybookId");
            // Making the column non-nullable fails if any commitment still has no playbook.
            AlterColumn("dbo.Commitment", "PlaybookId", c => c.Int(nullable: false));
            CreateIndex("dbo.Commitment", "PlaybookId");
            AddForeignKey("dbo.Commitment", "PlaybookId", "dbo.Playbook", "Id", cascadeDelete: true);
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.Commitment", "PlaybookId", "dbo.Playbook");
            DropIndex("dbo.Commitment", new[] { "PlaybookId" });
            AlterColumn("dbo.Commitment", "PlaybookId", c => c.Int());
            RenameColumn(table: "dbo.Commitment", name: "PlaybookId", newName: "Playbook_Id");
            CreateIndex("dbo.Commitment", "Playbook_Id");
            AddForeignKey("dbo.Commitment", "Playbook_Id", "dbo.Playbook", "Id");
        }
    }
}
