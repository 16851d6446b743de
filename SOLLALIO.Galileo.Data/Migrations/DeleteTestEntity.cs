/*
 * Removes the TestEntity table on Up. Down rebuilds it empty, with an identity Id primary key and
 * a required Name, so rows dropped by Up are not restored.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class DeleteTestEntity : DbMigration
    {
        public override void Up()
        {
            DropTable("dbo.TestEntity");
        }
        
        public override void Down()
        {
            CreateTable(
                "dbo.TestEntity",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
        }
    }
}
