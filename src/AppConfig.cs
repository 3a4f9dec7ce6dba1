/*
 * Loads four server-side settings (sign-up URL, Stripe product ID, help URL and help link text)
 * into private fields and exposes them through read-only properties. Each value is fetched by key
 * through App.ConfigService, one after another, and any failed lookup leaves that value null.
 */
using BradeNo.Dtos;
using System;
using System.Threading.Tasks;

namespace BradeNo
{
    public class AppConfig
    {
        public const string Auth0ClientId = "YOUR_AUTH0_CLIENT_ID";
        public const string Auth0Domain = "your-tenant.auth0.example";
        public static string ServerApiUrl = "https://mobile-api.example/api/Mobile/";
        public const string StripeApiKey = "YOUR_STRIPE_API_KEY";
        public const string ApiToken = "YOUR_API_TOKEN";
        private string _signUpUrl = "";
        private string _stripeProductId = "";
        private string _helpUrl = "";
        private string _helpLinkText = "";       

        /// <summary>
        /// The fetch is started but not awaited, so each property returns an empty string until its
        /// lookup in GetAllConfigs completes.
        /// </summary>
        public AppConfig()
        {
            GetAllConfigs();
        }

        public string SignUpUrl
        {
            get 
            {
                return _signUpUrl;
            }
        }

        public string StripeProductId
        {
            get 
            {
                return _stripeProductId;
            }
        }

        public string HelpUrl
        {
            get
            {
                return _helpUrl;
            }
        }

        public string HelpLinkText
        {
            get
            {
                return _helpLinkText;
            }
        }

        /// <summary>
        /// The lookups run in sequence, so a slow first key delays the rest, and the method returns
        /// true even when every lookup failed.
        /// </summary>
        public async Task<bool> GetAllConfigs()
        {
            _signUpUrl = await GetConfig("SignUpUrl");
            _stripeProductId = await GetConfig("StripeProductId");
            _helpUrl = await GetConfig("HelpUrl");
            _helpLinkText = await GetConfig("HelpLinkText");
            return true;
        }

        /// <summary>
        /// Both a null result and a thrown exception become null here.
        /// </summary>
        private async Task<string> GetConfig(string configKey)
        {
            try
            {
                var config = await App.ConfigService.GetConfigByKeyAsync(configKey);
                if (config != null)                     
                    return config.ConfigValue;
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
