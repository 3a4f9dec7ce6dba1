/*
 * Caches shelters per group on the shared connection. A sync swaps all of a group's rows at once.
 */
using SQLite;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BradeNo.Models
{
    public class ShelterRepository
    {
        SQLiteAsyncConnection database;

        public ShelterRepository(DataContext context)
        {
            database = context.Database;
        }

        public async Task<List<Shelter>> GetSheltersAsync(int appGroupId)
        {
            return await database.Table<Shelter>().Where(s => s.AppGroupId == appGroupId).ToListAsync();
        }

        public async Task SaveSheltersAsync(int appGroupId, List<Shelter> shelters)
        {
            // The group's rows are replaced in one transaction, so a reader never sees them half
            // written.
            await database.RunInTransactionAsync(connection =>
            {
                // Deleting the group first drops shelters the server no longer lists. OR REPLACE
                // then overwrites any row whose ShelterId is already stored, even one under
                // another group.
                connection.Table<Shelter>().Delete(s => s.AppGroupId == appGroupId);
                connection.InsertAll(shelters, "OR REPLACE");
            });
        }
    }
}
