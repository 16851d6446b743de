namespace SOLLALIO.Galileo.Data.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class Playbook : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Playbook));
        
        string IMigrationMetadata.Id
        {
            get { return "201708071209402_Playbook"; }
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
