using System.Net.Http;
using System.Net.Http.Headers;

namespace XOUser
{
    /// <summary>
    /// Owns one HttpClient per user; its default headers carry the bearer token to every request.
    /// </summary>
    public class UserBase
    {
        public readonly HttpClient HttpClient;

        public UserBase()
        {
            HttpClient = new HttpClient();
        }
        /// <summary>
        /// Sets the header, replacing an earlier one, so authorizing again sends the new token.
        /// </summary>
        public void AuthorizeHttpClient(string jwtToken)
        {
            HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", jwtToken);
        }

    }
}
