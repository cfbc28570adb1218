/*
 * Local SQLite store for ExceptionLog rows. Since SchemaVersion is fixed at 2, every
 * CreateOrAlterDatabase call creates or updates the table and then deletes all its rows.
 */
using JalteTo.Mobile.Core.Database;
using JalteTo.Mobile.Core.Exceptions;
using SQLite;

namespace JalteTo.Mobile.Core.LocalDatabases
{
    public class ExceptionLogDatabase : BaseLocalDatabase
    {
        public override int SchemaVersion => 2;

        public override string DatabaseFileName => "ExceptionLog.db";

        public override bool CreateOrAlterDatabase(SQLiteConnection con)
        {
            con.CreateTable<ExceptionLog>();
            if (SchemaVersion == 2)
                con.DeleteAll<ExceptionLog>();

            return true;
        }
    }


}
