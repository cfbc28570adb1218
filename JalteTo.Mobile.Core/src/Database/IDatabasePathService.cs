/*
 * Contract for supplying the file path of the local database.
 */
namespace JalteTo.Mobile.Core.Database
{
    public interface IDatabasePathService
    {
        string GetDatabasePath();
    }
}
