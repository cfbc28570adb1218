/*
 * Opens a synchronous and an asynchronous SQLite connection to one database file per subclass,
 * keeps the stored schema version in a parameter table, and runs the subclass's create-or-alter
 * step when that version is behind. The constructor starts everything: InitializeDatabase calls
 * ConfigDatabase, which checks for the file, opens both connections, reads or inserts the
 * parameter row, and then upgrades if needed. Errors are logged and rethrown up this chain until
 * InitializeDatabase passes them to the handler, which leaves IsInitialized false.
 */
using System;
using System.IO;
using System.Linq;
using SQLite;
using Xamarin.Forms;
using JalteTo.Mobile.Core.Services;
using JalteTo.Mobile.Core.Exceptions;

namespace JalteTo.Mobile.Core.Database
{
    /// <summary>
    /// A guide for configuring multiple databases -> https://github.com/praeclarum/sqlite-net/wiki/MultipleDatabases
    /// </summary>
    public abstract class BaseLocalDatabase
    {
        /// <summary>
        /// The target version. It is compared with the stored CurrentSchemaVersion and written into
        /// the parameter row after a successful create or alter.
        /// </summary>
        public abstract int SchemaVersion { get; }
        public abstract string DatabaseFileName { get; }
        /// <summary>
        /// Runs inside a transaction. A thrown exception rolls back its changes. Returning false
        /// commits whatever it did but leaves the stored version unchanged, so the upgrade runs
        /// again on the next start.
        /// </summary>
        public abstract bool CreateOrAlterDatabase(SQLiteConnection con);

        public SQLiteAsyncConnection ConnectionAsync { get; set; }
        public SQLiteConnection Connection { get; set; }
        public bool IsInitialized { get; private set; }
        public DatabaseParameter DatabaseParameter { get; set; }

        public BaseLocalDatabase()
        {
            try
            {
                this.IsInitialized = false;
                // The call happens before any subclass constructor body runs, so subclass
                // overrides of DatabaseFileName and SchemaVersion must not rely on subclass fields
                // set there.
                this.InitializeDatabase();
            }
            catch (System.Exception) { /* Swallow */ }
        }

        public virtual void InitializeDatabase()
        {
            try
            {
                ConfigDatabase();
                this.IsInitialized = true;
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void ConfigDatabase()
        {
            try
            {
                // This has to be checked before the connections are opened, because sqlite-net
                // creates the file on open by default.
                var dbExists = DbExists();
                bool needUpgrade = false;

                // === Initializing ===
                this.ConnectionAsync = InitializeDatabaseAsyncConnection();
                this.Connection      = InitializeDatabaseConnection();
                this.InitializeParameter(Connection);
                this.Connection.Commit();


                // === Checking for upgrade ===
                if (dbExists)
                    needUpgrade = (this.DatabaseParameter.CurrentSchemaVersion < this.SchemaVersion);
                else
                    needUpgrade = true;

                // Example: an existing file with stored version 2 and SchemaVersion 3 needs an
                // upgrade. A new file always does, and its freshly inserted row holds version 0.
                if (needUpgrade)
                {
                    var createOrAlterOk = CreateOrAlterDatabaseInternal();
                    // A false result only shows a dialog and does not throw, so IsInitialized
                    // still becomes true.
                    if (!createOrAlterOk)
                        MessageDialog.Show("An error occured while setting up database.", "Error", "OK");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }

        }



        /// <summary>
        /// Checks if current database file is exist
        /// </summary>
        private bool DbExists()
        {
            try
            {
                bool exists = true;

                try
                {
                    exists = File.Exists(GetDatabaseFilePath());
                }
                catch (Exception)
                {
                    // If the path cannot be resolved, the file is treated as missing, which leads
                    // to a full create.
                    exists = false;
                }

                return exists;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw e;
            }

        }

        private string GetDatabaseFilePath()
        {
            try
            {
                var databasePathService = DependencyService.Get<IDatabasePathService>();
                // The directory comes from the platform's IDatabasePathService implementation
                // registered with DependencyService.
                return Path.Combine(databasePathService.GetDatabasePath(), this.DatabaseFileName);
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw e;
            }
        }

        private SQLiteAsyncConnection InitializeDatabaseAsyncConnection()
        {
            try
            {
                // Both connections store DateTime values as ticks, so dates written through one
                // read back correctly through the other.
                var connection = new SQLiteAsyncConnection(GetDatabaseFilePath(), storeDateTimeAsTicks: true);
                return connection;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw e;
            }

        }

        private SQLiteConnection InitializeDatabaseConnection()
        {
            try
            {
                var connection = new SQLiteConnection(GetDatabaseFilePath(), storeDateTimeAsTicks: true);
                return connection;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw e;
            }

        }

        /// <summary>
        /// Run CreateOrAlterDatabase() in transaction.
        /// </summary>
        /// <returns>isOk</returns>
        private bool CreateOrAlterDatabaseInternal()
        {
            try
            {
                var ok = false;
                Connection.RunInTransaction(() =>
                {
                    ok = this.CreateOrAlterDatabase(Connection);
                    // The version is bumped in the same transaction as the schema change, so an
                    // exception undoes both together.
                    if (ok)
                        this.InitializeParameter(Connection, updateSchemaVersion: true);
                });

                return ok;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw e;
            }
        }

        /// <summary>
        /// Initialize parameter table, if not exist.
        /// </summary>
        private void InitializeParameter(SQLiteConnection con, bool updateSchemaVersion = false)
        {
            try
            {
                // Creates the table when it is absent, so reading the row below works on a
                // brand-new file.
                con.CreateTable<DatabaseParameter>();
                // Only the first row is read. One row holds all of this state.
                this.DatabaseParameter = con.Table<DatabaseParameter>().FirstOrDefault();
                if (this.DatabaseParameter == null)
                {
                    this.DatabaseParameter = new DatabaseParameter();
                    this.DatabaseParameter.CurrentSchemaVersion = 0;
                    con.Insert(this.DatabaseParameter);
                }

                if (updateSchemaVersion)
                {
                    this.DatabaseParameter.CurrentSchemaVersion = this.SchemaVersion;
                    con.Update(this.DatabaseParameter);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw e;
            }
        }
    }
}
