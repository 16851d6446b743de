/*
 * Creates the TestEntity table on upgrade and drops it, with its data, on rollback.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddTestEntity : DbMigration
    {
        public override void Up()
        {
            // Id is filled in by the database; Name is required and has no maxLength.
            CreateTable(
                "dbo.TestEntity",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false),
                    })
                .PrimaryKey(t => t.Id);

        }
        
        public override void Down()
        {
            DropTable("dbo.TestEntity");
        }
    }
}
