using SQLite;

namespace BradeNo.Models
{
    public class DataContext
    {
        public SQLiteAsyncConnection Database;

        public DataContext(string dbPath)
        {
            Database = new SQLiteAsyncConnection(dbPath);
            // The tables exist before any repository reads them.
            Database.CreateTablesAsync<Profile, Shelter, ShelterLog>().Wait();
        }
    }
}
