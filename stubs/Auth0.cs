// Stand-in for the Auth0 sign-in, a sign-in service that is not rebuilt here: LoginAsync asks for
// the e-mail on the console, and an empty line (or none) is a cancelled sign-in.
using System.Security.Claims;
using System.Threading.Tasks;
using System;

namespace Auth0.OidcClient
{
    public class Auth0ClientOptions
    {
        public string Domain { get; set; }
        public string ClientId { get; set; }
    }

    public class LoginResult
    {
        public bool IsError { get; set; }
        public ClaimsPrincipal User { get; set; }
    }

    public class Auth0Client
    {
        public Auth0Client(Auth0ClientOptions options)
        {
        }

        public async Task<LoginResult> LoginAsync()
        {
            Console.Write("E-mail: ");
            string email = await Task.Run(() => Console.ReadLine());
            if (string.IsNullOrWhiteSpace(email))
                return new LoginResult { IsError = true };

            var identity = new ClaimsIdentity(new[] { new Claim("email", email.Trim()) }, "console");
            return new LoginResult { User = new ClaimsPrincipal(identity) };
        }
    }
}
