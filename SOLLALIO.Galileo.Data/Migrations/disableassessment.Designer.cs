namespace SOLLALIO.Galileo.Data.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class disableassessment : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(disableassessment));
        
        string IMigrationMetadata.Id
        {
            get { return "201708091202373_disable-assessment"; }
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
