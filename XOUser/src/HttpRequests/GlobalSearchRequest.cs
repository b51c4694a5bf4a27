/*
 * Sends a search text with a GET to Game/GlobalSearch and returns the matches as FriendInfo
 * entries in a FriendsResponse, or the failure reason.
 */
using DataTransferObjects.HubResponses;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using XOUser.Abstractions;
using XOUser.Extensions;
using XOUser.Responses;

namespace XOUser.HttpRequests
{
    public class GlobalSearchRequest : RequestBase
    {
        private const string Controller = "Game";
        private string query;

        public GlobalSearchRequest(string query) : base($"{Controller}/GlobalSearch", HttpMethod.Get)
        {
            this.query = query;
        }

        public override async Task<IResponse> SendRequest(HttpClient httpClient)
        {
            // A null query is sent as empty, and escaping keeps reserved characters from breaking
            // the URL, e.g. "a b&c" becomes "a%20b%26c".
            var option = $"?query=" + Uri.EscapeDataString(query ?? string.Empty);
            HttpRequestMessage request = new(Method, BASE_ADDRESS + MethodName + option);

            HttpResponseMessage result = await httpClient.SendAsync(request);

            if (result.IsSuccessStatusCode == false)
                return await GetReason(result);

            // Results have the friend-list shape, so the same response type is reused.
            var friendsList = (await result.Content.ReadAsStringAsync()).Deserialize<List<FriendInfo>>();

            FriendsResponse response = new()
            {
                FriendList = friendsList
            };

            return response;
        }
    }
}
