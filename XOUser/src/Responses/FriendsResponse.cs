/*
 * Successful result holding FriendInfo entries, from GetFriends and GlobalSearch requests.
 */
using DataTransferObjects.HubResponses;
using System.Collections.Generic;
using XOUser.Abstractions;

namespace XOUser.Responses
{
    public class FriendsResponse : IResponse
    {
        public List<FriendInfo> FriendList { get; set; }
    }
}
