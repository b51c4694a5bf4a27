using Contracts.Enums;

namespace DataTransferObjects.HubResponses;

/// <summary>
/// Account or removed account id, update type.
/// </summary>
public class FriendInfo
{
	/// <summary>
	/// Id is either an account id or, for a removal, the id of the removed account; UpdateType
	/// tells which.
	/// </summary>
	public long Id { get; set; }
	public string Name { get; set; }
	public string? PhotoFileName { get; set; }
	public DateTimeOffset? LastSeen { get; set; }
	public bool IsOnline { get; set; }
	public FriendUpdateType UpdateType { get; set; }
}
