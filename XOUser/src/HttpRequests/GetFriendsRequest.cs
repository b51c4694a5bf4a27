/*
 * Fetches a user's friend list with a GET to account/GetFriends and wraps the deserialized list in
 * a FriendsResponse, or returns the failure reason from RequestBase.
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
    public class GetFriendsRequest : RequestBase
    {
        private const string Controller = "account";
        private long userId;

        public GetFriendsRequest(long userId) : base($"{Controller}/GetFriends", HttpMethod.Get)
        {
            this.userId = userId;
        }

        public override async Task<IResponse> SendRequest(HttpClient httpClient)
        {
            // nameof keeps the field name, so userId 5 gives "?userId=5".
            string options = $"?{nameof(userId)}={userId}";
            HttpRequestMessage request = new(Method, BASE_ADDRESS + MethodName + options);

            HttpResponseMessage result = await httpClient.SendAsync(request);

            if (result.IsSuccessStatusCode == false)
                return await GetReason(result);

            // Case-insensitive deserialization of a JSON array of FriendInfo; the list is passed
            // on as is.
            var friendsList = (await result.Content.ReadAsStringAsync()).Deserialize<List<FriendInfo>>();

            FriendsResponse response = new()
            {
                FriendList = friendsList
            };

            return response;
        }
    }
}
