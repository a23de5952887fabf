// Stand-in for the ProbabilityEngine library's database opener: opens the SQLite database at the
// path, fails on a missing file or one that is not a SQLite database, and keeps the connection.
using Microsoft.Data.Sqlite;

namespace ProbabilityEngine
{
    public static class DataBaseHandler
    {
        static SqliteConnection sConnection;

        /// <summary>The caller shows nothing of what the flag means, so it is ignored.</summary>
        public static void InitializeDB(string path, bool flag)
        {
            SqliteConnectionStringBuilder settings = new SqliteConnectionStringBuilder { DataSource = path, Mode = SqliteOpenMode.ReadWrite };
            SqliteConnection connection = new SqliteConnection(settings.ToString());
            try
            {
                connection.Open();
                using (SqliteCommand check = connection.CreateCommand())
                {
                    check.CommandText = "SELECT count(*) FROM sqlite_master";
                    check.ExecuteScalar();
                }
            }
            catch
            {
                connection.Dispose();
                throw;
            }
            if (sConnection != null) sConnection.Dispose();
            sConnection = connection;
        }
    }
}
