/*
 * Local SQLite database at schema version 8. Its upgrade hook changes no tables; it only clears
 * the saved login, depending on the schema version the store had before.
 */
using JalteTo.Mobile.Core.Database;
using SQLite;

namespace Cyvolin.LocalDatabases
{
    public class MainDatabase : BaseLocalDatabase
    {
        public override int SchemaVersion => 8;
        public override string DatabaseFileName => "MainDatabase.db";

        public override bool CreateOrAlterDatabase(SQLiteConnection con)
        {
            if (DatabaseParameter.CurrentSchemaVersion < 6)
            {
                App.SettingsService.IsLoggedIn = false;
                App.SettingsService.SetUser(null);
            }
            // A store at version 5 runs both blocks. A store at version 7 runs only this one, and
            // logs out only users who agreed to notifications.
            if (DatabaseParameter.CurrentSchemaVersion < 8)
            {
                if (App.SettingsService.IsAgreeNotifications)
                {
                    App.SettingsService.IsLoggedIn = false;
                    App.SettingsService.SetUser(null);
                }
            }
            return true;
        }
    }
}
