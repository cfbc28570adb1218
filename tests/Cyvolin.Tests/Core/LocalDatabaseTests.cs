/*
 * Drives BaseLocalDatabase's schema upgrade through a test subclass whose target version, outcome
 * and run count sit in static fields. Each test then reads back the version stored in its
 * DatabaseParameter table. Every Open builds a new database object on the same Test.db file, so
 * the calls in one test see the version the previous call left stored.
 */
using System.Linq;
using Cyvolin.Tests.Services;
using JalteTo.Mobile.Core.Database;
using SQLite;
using Xunit;

namespace Cyvolin.Tests.Core
{
    /// <summary>The database lives in the phone's data folder (stubs/Phone's IDatabasePathService).</summary>
    public class LocalDatabaseTests : PhoneTest
    {
        // The base constructor reads these before a derived constructor could set fields.
        class TestDatabase : BaseLocalDatabase
        {
            public static int TargetVersion;
            public static bool Succeeds;
            public static int Runs;

            public override int SchemaVersion => TargetVersion;
            public override string DatabaseFileName => "Test.db";

            /// <summary>
            /// Counts each upgrade attempt, and returns Succeeds so a test can make the upgrade
            /// fail.
            /// </summary>
            public override bool CreateOrAlterDatabase(SQLiteConnection con)
            {
                Runs++;
                return Succeeds;
            }
        }

        static int Open(int targetVersion, bool succeeds = true)
        {
            TestDatabase.TargetVersion = targetVersion;
            TestDatabase.Succeeds = succeeds;
            TestDatabase.Runs = 0;
            var db = new TestDatabase();
            // Single also asserts that opening leaves exactly one parameter row.
            var stored = db.Connection.Table<DatabaseParameter>().Single().CurrentSchemaVersion;
            // Both the synchronous and asynchronous connections are closed before the next Open
            // reopens the same file.
            db.Connection.Close();
            db.ConnectionAsync.CloseAsync().Wait();
            return stored;
        }

        [Fact]
        public void UpgradeRunsOnlyWhenStoredVersionIsLower()
        {
            Assert.Equal(2, Open(2));
            Assert.Equal(1, TestDatabase.Runs);

            Assert.Equal(2, Open(2));
            Assert.Equal(0, TestDatabase.Runs);

            Assert.Equal(3, Open(3));
            Assert.Equal(1, TestDatabase.Runs);
        }

        [Fact]
        public void FailedUpgradeKeepsOldVersionAndRunsAgain()
        {
            Assert.Equal(1, Open(1));

            // The failed upgrade to 2 leaves 1 stored. Because the stored version is still lower,
            // the next Open at 2 runs the upgrade again, and Runs counts just that one attempt.
            Assert.Equal(1, Open(2, succeeds: false));
            Assert.Equal(2, Open(2));
            Assert.Equal(1, TestDatabase.Runs);
        }
    }
}
