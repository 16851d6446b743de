/*
 * Adds a required FullName text column, limited to 256 characters, to the User table; Down drops
 * the column and its values.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class userfullname : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.User", "FullName", c => c.String(nullable: false, maxLength: 256));
        }
        
        public override void Down()
        {
            DropColumn("dbo.User", "FullName");
        }
    }
}
