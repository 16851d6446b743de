using System;
using System.IO;
using Xunit;

namespace SOLLALIO.Galileo.Tests.Data
{
    /// <summary>
    /// A fresh database for the test process, created from the schema and seeded by the project's
    /// own seed through the Update-Database stand-in; the connection string in App.config names it.
    /// </summary>
    public class SeededDatabase
    {
        public const string Collection = "Seeded database";

        public SeededDatabase()
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Galileo.Tests.sqlite");
            File.Delete(file);
            var schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql");
            if (UpdateDatabase.Program.Main(new[] { file, schema }) != 0)
                throw new InvalidOperationException("The test database could not be created.");
        }
    }

    [CollectionDefinition(SeededDatabase.Collection)]
    public class SeededDatabaseCollection : ICollectionFixture<SeededDatabase>
    {
    }
}
