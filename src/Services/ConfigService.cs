/*
 * Fetches one configuration entry by key from the mobile API, using one HttpClient per instance
 * that sends a bearer token, and deserializes the JSON body into a ConfigDto. Non-success
 * responses and exceptions return a freshly constructed ConfigDto rather than null.
 */
using Newtonsoft.Json;
using BradeNo.Dtos;
using BradeNo.Interfaces;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace BradeNo.Services
{
    public class ConfigService : IConfigService
    {
        HttpClient client;

        public ConfigService()
        {
            client = new HttpClient();
            // A response larger than 256,000 bytes makes the read throw, and the catch below
            // absorbs that exception.
            client.MaxResponseContentBufferSize = 256000;            
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                                                                    "Bearer", AppConfig.ApiToken);
        }

        public async Task<ConfigDto> GetConfigByKeyAsync(string configKey)
        {
            ConfigDto config = new ConfigDto();

            // The format string has no placeholders, so the URI is ServerApiUrl plus the query,
            // for example ".../api/Mobile/GetConfigByKey?configKey=HelpUrl".
            var uri = new Uri(string.Format(AppConfig.ServerApiUrl + "GetConfigByKey?configKey=" + configKey, string.Empty));

            try
            {
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    config = JsonConvert.DeserializeObject<ConfigDto>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception)
            {
            }

            return config;
        }

    }
}
