// Stands in for sqlcmd -i: runs a .sql script into a database, batch by batch (batches are split on
// lines holding only GO). Like sqlcmd without -b, a failing batch is reported and the rest still run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace DataRabbit.Stubs
{
    public static class ScriptLoader
    {
        /// <summary>Runs a T-SQL script file into the named database; returns the number of failed
        /// batches (each failure is written to standard error).</summary>
        public static int RunFile(string databaseName, string scriptFile)
        {
            return Run(StandInDialect.SqlServer, databaseName, File.ReadAllText(scriptFile), Console.Error);
        }

        public static int Run(StandInDialect dialect, string databaseName, string script, TextWriter errors)
        {
            int failed = 0, number = 0;
            using (StandInConnection connection = StandInConnection.ForDatabase(dialect, databaseName))
            {
                connection.Open();
                foreach (string batch in Batches(script))
                {
                    number++;
                    if (batch.Trim() == "") continue;
                    try
                    {
                        using (StandInCommand command = (StandInCommand)connection.CreateCommand())
                        {
                            command.CommandText = batch;
                            command.ExecuteNonQuery();
                        }
                    }
                    catch (Exception e)
                    {
                        failed++;
                        if (errors != null) errors.WriteLine("Batch " + number + " failed: " + e.Message);
                    }
                }
            }
            return failed;
        }

        public static IEnumerable<string> Batches(string script)
        {
            return Regex.Split(script, @"^[ \t]*GO[ \t]*;?[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        }
    }
}
