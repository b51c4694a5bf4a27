using System.Net.Http;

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
        /// Adds the header without removing an earlier one, so authorizing twice leaves two
        /// Authorization values.
        /// </summary>
        public void AuthorizeHttpClient(string jwtToken)
        {
            HttpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + jwtToken);
        }

    }
}
