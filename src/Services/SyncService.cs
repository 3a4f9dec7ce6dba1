/*
 * Talks to the server API over HTTP, sending a bearer token on every request from one HttpClient
 * per instance. Reads go through GetAsync, which turns a JSON body into the requested type. Writes
 * go through PostAsync, which reports only success. Both swallow failures, so callers see null or
 * false, never an exception. Each URL is AppConfig.ServerApiUrl with the query appended.
 */
using Newtonsoft.Json;
using BradeNo.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace BradeNo.Services
{
    public class SyncService
    {
        HttpClient client;

        public SyncService()
        {
            client = new HttpClient();
            // A response larger than 256000 bytes fails the request, and the helpers turn that
            // failure into null or false.
            client.MaxResponseContentBufferSize = 256000;
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                                                                    "Bearer", AppConfig.ApiToken);
        }

        public async Task<Profile> GetProfileAsync(string email)
        {
            // A null email is sent as an empty value. Escaping keeps characters such as + and &
            // from breaking the query.
            return await GetAsync<Profile>("GetProfile?email=" + Uri.EscapeDataString(email ?? ""));
        }

        public async Task<List<Shelter>> GetSheltersAsync(int appGroupId)
        {
            return await GetAsync<List<Shelter>>("GetShelters?appGroupId=" + appGroupId);
        }

        public async Task<bool> CheckInOutToShelterAsync(int appGroupId, int shelterId, bool checkIn)
        {
            // checkIn is written as True or False, as bool.ToString gives it.
            return await PostAsync("CheckInOutToShelter?appGroupId=" + appGroupId + "&shelterId=" + shelterId + "&checkIn=" + checkIn, null);
        }

        public async Task<bool> SyncShelterLogsAsync(List<ShelterLog> shelterLogs)
        {
            var content = new StringContent(JsonConvert.SerializeObject(shelterLogs), Encoding.UTF8, "application/json");
            return await PostAsync("SyncShelterLogs", content);
        }

        // A non-success status or any exception gives the default, null, as in ConfigService.
        private async Task<T> GetAsync<T>(string query)
        {
            try
            {
                var response = await client.GetAsync(new Uri(AppConfig.ServerApiUrl + query));
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception)
            {
            }

            return default(T);
        }

        private async Task<bool> PostAsync(string query, HttpContent content)
        {
            try
            {
                // Only the status code counts; the response body is never read.
                var response = await client.PostAsync(new Uri(AppConfig.ServerApiUrl + query), content);
                return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
