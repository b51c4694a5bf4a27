/*
 * Answer to an invite to play, matched by its request id.
 */
using Contracts.Enums;

namespace DataTransferObjects.HubResponses;

public class ResponseInviteToPlayRequest
{
	public string RequestId { get; set; }
	public CallFriendStatus InviteResponse { get; set; }
}
