/*
 * Stores the device's profile on the shared SQLite connection. Saving replaces any row with the
 * same AppUserId, reading takes the first row, and deleting clears the table.
 */
using SQLite;
using System.Threading.Tasks;

namespace BradeNo.Models
{
    public class ProfileRepository
    {
        SQLiteAsyncConnection database;

        public ProfileRepository(DataContext context)
        {
            database = context.Database;
        }

        public async Task<Profile> GetProfileAsync()
        {
            // Null when no profile is stored, as before sign-in or after logout.
            return await database.Table<Profile>().FirstOrDefaultAsync();
        }

        public async Task SaveProfileAsync(Profile profile)
        {
            await database.InsertOrReplaceAsync(profile);
        }

        public async Task DeleteAllProfilesAsync()
        {
            await database.DeleteAllAsync<Profile>();
        }
    }
}
