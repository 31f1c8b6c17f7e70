/*
 * Brings the local SQLite database up to date. DetectAndRun finds the full schema script and a
 * folder of change scripts under the execution path. When the DbChanges tracking table is missing,
 * it creates the database and runs the full script. It then runs every change script whose file
 * name is not yet recorded in DbChanges and records the ones that ran. Each helper opens its own
 * connection from the configured connection string, so no connection is shared between calls.
 * Errors while running scripts are logged rather than rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Peltezo.Naturdata.Client.Helpers;
using log4net;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public class ChangeScriptManager
    {
        private readonly ILog _log;
        /// <summary>
        /// A null logger is rejected here, so DetectAndRun can log without null checks.
        /// </summary>
        public ChangeScriptManager(ILog log)
        {
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }
            _log = log;
        }
        private static bool CheckColumnExists(string column, string table)
        {
            using (var conn = new SQLiteConnection(AppConfigManager.Instance.BuildConnectionString()))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Finds the column by a LIKE match on the table's stored CREATE statement rather
                // than by column metadata; any count above zero means found.
                cmd.CommandText = "SELECT count(*) FROM sqlite_master WHERE (type = 'table') AND (name = @table) AND (sql LIKE '%' || @column || '%')";
                cmd.Parameters.AddWithValue("@table", table);
                cmd.Parameters.AddWithValue("@column", column);
                var result = cmd.ExecuteScalar();
                conn.Close();
                return Convert.ToInt32(result) > 0;
            }
        }
        private static bool CheckTableExists(string table)
        {
            using (var conn = new SQLiteConnection(AppConfigManager.Instance.BuildConnectionString()))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // True when sqlite_master lists a table with exactly this name.
                    cmd.CommandText = "SELECT count(*) FROM sqlite_master WHERE (type = 'table') AND (name = @table)";
                    cmd.Parameters.AddWithValue("@table", table);
                    var result = cmd.ExecuteScalar();
                    conn.Close();
                    return Convert.ToInt32(result) > 0;
                }
            }
        }
        private static List<string> GetExecutedChangesScripts()
        {
            var scripts = new List<string>();
            using (var conn = new SQLiteConnection(AppConfigManager.Instance.BuildConnectionString()))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // Returns bare file names, not paths, because DetectAndRun compares them with
                    // the dictionary keys built from script file names.
                    cmd.CommandText = "SELECT ExecutedScriptFile FROM DbChanges";
                    using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                    {
                        scripts.Add(reader.GetString(0));
                    }
                    conn.Close();
                    return scripts;
                }
            }
        }
        private static void UpdateExecutedChangesScripts(List<string> scripts)
        {
            using (var conn = new SQLiteConnection(AppConfigManager.Instance.BuildConnectionString()))
            {
                conn.Open();
                // All names are inserted in one transaction, so if an insert fails, none of them
                // is committed.
                using (var transaction = conn.BeginTransaction())
                {
                    foreach (var filename in scripts)
                    {
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.Transaction = transaction;
                            cmd.CommandType = CommandType.Text;
                            cmd.CommandText = "INSERT INTO DbChanges (ExecutedScriptFile) VALUES (@file)";
                            cmd.Parameters.AddWithValue("@file", filename);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                }
                conn.Close();
            }
        }
        private static void RunScript(string script)
        {
            using (var conn = new SQLiteConnection(AppConfigManager.Instance.BuildConnectionString()))
            {
                var scriptBuilder = new StringBuilder();
                // Wraps the script text in an explicit transaction so that all its statements run
                // as one transaction within a single command.
                scriptBuilder.AppendLine("BEGIN TRANSACTION;");
                scriptBuilder.AppendLine(script);
                scriptBuilder.AppendLine("END TRANSACTION;");
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = scriptBuilder.ToString();
                    cmd.ExecuteNonQuery();
                }
                conn.Close();
            }
        }
        public void DetectAndRun()
        {
            _log.Debug("Detect and run changescript. USER: " + ApplicationContext.Current.LoggedInUser.UserMetadata.CommonName);
            
            var executionPath = ConfigurationHelper.ExecutionPath;
            // Without an execution path the scripts cannot be located, so nothing runs.
            if (string.IsNullOrWhiteSpace(executionPath))
            {
                _log.Debug("Location is null.");
                return;
            }
            var dbResourcesPath = Path.Combine(executionPath, "Resources", "Db");
            var dbScriptFullPath = Path.Combine(dbResourcesPath, "NaturData.sql");
            if (!File.Exists(dbScriptFullPath))
            {
                _log.Debug("Db full script not found");
                return;
            }
            // A missing DbChanges table is treated as a database without the schema. Later steps
            // read DbChanges, so the full script has to create it; otherwise that read fails and
            // is logged below. On a fresh database every change script then also runs, because
            // none is recorded yet.
            if (!CheckTableExists("DbChanges"))
            {
                try
                {
                    AppConfigManager.Instance.CreateLocalDbIfNotExists(true);
                    var fullScript = File.ReadAllText(dbScriptFullPath);
                    RunScript(fullScript);
                }
                catch (Exception ex)
                {
                    _log.Debug("Run db script failed");
                    _log.Error(ex);
                    return;
                }
            }
            
            var changesScriptsPath = Path.Combine(dbResourcesPath, "ChangesScripts");

            if (Directory.Exists(changesScriptsPath))
            {
                try
                {
                    // Keys are file names and values are full paths. Scripts run in the order
                    // Directory.GetFiles returns them, which this code does not sort.
                    var scripts = 
                            Directory.GetFiles(changesScriptsPath,"*.sql")
                            .ToDictionary(k => Path.GetFileName(k), v => v);
                    var executedScripts = GetExecutedChangesScripts();
                    // Names are compared exactly, so a renamed script file counts as not yet
                    // executed.
                    var unExecutedScripts = scripts.Keys.Where(p => !executedScripts.Contains(p)).ToList();

                    if (unExecutedScripts.Count > 0)
                    {
                        var applied = new List<string>();
                        foreach (var filename in unExecutedScripts)
                        {
                            try
                            {
                                var script = File.ReadAllText(scripts[filename]);
                                RunScript(script);
                                applied.Add(filename);
                            }
                            catch (SQLiteException ex) when (ex.Message.Contains("duplicate column name:"))
                            {
                                // A duplicate-column error is taken to mean the change already
                                // exists, for example a column the full script created, so the
                                // script is recorded as applied and the loop continues.
                                applied.Add(filename);
                            }
                            catch (Exception)
                            {
                                // On any other error, the scripts that succeeded so far are
                                // recorded before rethrowing. The failed script stays unrecorded,
                                // so the next run starts again from it.
                                UpdateExecutedChangesScripts(applied);
                                throw;
                            }
                        }
                        // Reached only when every pending script succeeded or hit a duplicate
                        // column, so all pending names are recorded.
                        UpdateExecutedChangesScripts(unExecutedScripts);
                    }
                }
                catch (Exception ex)
                {
                    // Errors from listing, reading, running or recording scripts end here; they
                    // are logged and not rethrown.
                    _log.Debug("Run changes scripts failed");
                    _log.Error(ex);
                }
            }
        }
    }
}
