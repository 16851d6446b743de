/*
 * Creates the dbo.TeamUser join table that links teams and users many-to-many, and drops it on
 * downgrade.
 */
namespace SOLLALIO.Galileo.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class UsersToTeams : DbMigration
    {
        public override void Up()
        {
            // The composite key stops a user from being added to the same team twice, and deleting
            // a team or a user deletes its membership rows.
            CreateTable(
                "dbo.TeamUser",
                c => new
                    {
                        Team_Id = c.Int(nullable: false),
                        User_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.Team_Id, t.User_Id })
                .ForeignKey("dbo.Team", t => t.Team_Id, cascadeDelete: true)
                .ForeignKey("dbo.User", t => t.User_Id, cascadeDelete: true)
                .Index(t => t.Team_Id)
                .Index(t => t.User_Id);
            
        }
        
        public override void Down()
        {
            // Constraints are dropped before the indexes and table, reversing Up.
            DropForeignKey("dbo.TeamUser", "User_Id", "dbo.User");
            DropForeignKey("dbo.TeamUser", "Team_Id", "dbo.Team");
            DropIndex("dbo.TeamUser", new[] { "User_Id" });
            DropIndex("dbo.TeamUser", new[] { "Team_Id" });
            DropTable("dbo.TeamUser");
        }
    }
}
