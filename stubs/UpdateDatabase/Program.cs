// Stand-in for Entity Framework's Update-Database, which needs SQL Server and the migrations'
// model snapshots: creates the SQLite database file from the schema and runs the project's own
// seed (Migrations/Configuration.Seed) on it.
using System;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using SOLLALIO.Galileo.Data;

namespace UpdateDatabase
{
    public static class Program
    {
        /// <summary>
        /// Usage: UpdateDatabase &lt;database file&gt; &lt;schema.sql&gt;. Does nothing when the file exists.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: UpdateDatabase <database file> <schema.sql>");
                return 2;
            }
            if (File.Exists(args[0]))
            {
                Console.WriteLine("Database exists: " + args[0]);
                return 0;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(args[0])));
            var connectionString = new SQLiteConnectionStringBuilder { DataSource = args[0] }.ConnectionString;
            try
            {
                using (var connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();
                    using (var command = new SQLiteCommand(File.ReadAllText(args[1]), connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
                using (var context = new ApplicationDataContext(new SQLiteConnection(connectionString), true))
                {
                    var configurationType = typeof(ApplicationDataContext).Assembly.GetType("SOLLALIO.Galileo.Data.Migrations.Configuration", true);
                    var configuration = Activator.CreateInstance(configurationType, true);
                    configurationType.GetMethod("Seed", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(configuration, new object[] { context });
                }
            }
            catch (Exception)
            {
                File.Delete(args[0]);
                throw;
            }
            Console.WriteLine("Database created and seeded: " + args[0]);
            return 0;
        }
    }
}
