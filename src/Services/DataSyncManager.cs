using BradeNo.Models;
using System.Threading.Tasks;

namespace BradeNo.Services
{
    public class DataSyncManager
    {
        SyncService syncService;
        ProfileRepository profileRepo;
        ShelterRepository shelterRepo;
        ShelterLogRepository shelterLogRepo;

        public DataSyncManager(SyncService syncService, ProfileRepository profileRepo, ShelterRepository shelterRepo, ShelterLogRepository shelterLogRepo)
        {
            this.syncService = syncService;
            this.profileRepo = profileRepo;
            this.shelterRepo = shelterRepo;
            this.shelterLogRepo = shelterLogRepo;
        }

        public async void SyncAll()
        {
            await SyncSheltersAsync();
            SyncShelterLogs();
        }

        /// <summary>
        /// Brings down the saved profile's group shelters. When the server fails, the local copy
        /// stays as it was.
        /// </summary>
        public async Task SyncSheltersAsync()
        {
            var profile = await profileRepo.GetProfileAsync();
            if (profile == null)
                return;

            var shelters = await syncService.GetSheltersAsync(profile.AppGroupId);
            if (shelters != null)
                await shelterRepo.SaveSheltersAsync(profile.AppGroupId, shelters);
        }

        /// <summary>
        /// Sends the unsynced logs; they are marked Synced only when the server took them.
        /// </summary>
        public async void SyncShelterLogs()
        {
            var shelterLogs = await shelterLogRepo.GetUnsyncedShelterLogsAsync();
            if (shelterLogs.Count == 0)
                return;

            if (await syncService.SyncShelterLogsAsync(shelterLogs))
            {
                foreach (var shelterLog in shelterLogs)
                {
                    shelterLog.Synced = true;
                    await shelterLogRepo.UpdateShelterLogAsync(shelterLog);
                }
            }
        }
    }
}
