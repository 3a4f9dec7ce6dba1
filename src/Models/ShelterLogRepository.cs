/*
 * Adds, lists and updates shelter logs on the shared connection. DataSyncManager reads the
 * unsynced rows and writes them back after the server takes them.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BradeNo.Models
{
    public class ShelterLogRepository
    {
        SQLiteAsyncConnection database;

        public ShelterLogRepository(DataContext context)
        {
            database = context.Database;
        }

        public async Task<bool> AddShelterLogAsync(ShelterLog shelterLog)
        {
            try
            {
                // True only when exactly one row went in. A duplicate key or any other SQLite
                // error gives false instead of throwing.
                return await database.InsertAsync(shelterLog) == 1;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<List<ShelterLog>> GetUnsyncedShelterLogsAsync()
        {
            return await database.Table<ShelterLog>().Where(l => l.Synced == false).ToListAsync();
        }

        public async Task UpdateShelterLogAsync(ShelterLog shelterLog)
        {
            await database.UpdateAsync(shelterLog);
        }
    }
}
