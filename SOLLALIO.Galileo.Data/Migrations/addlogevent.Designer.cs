namespace SOLLALIO.Galileo.Data.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class addlogevent : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(addlogevent));
        
        string IMigrationMetadata.Id
        {
            get { return "201708241359573_add-logevent"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
