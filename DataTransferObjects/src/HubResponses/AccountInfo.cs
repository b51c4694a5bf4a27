using Contracts.Enums;

namespace DataTransferObjects.HubResponses;

/// <summary>
/// ODT for friend info.
/// Status is Requested if the sender sent a friend request and it is awaiting a response.
/// Request needed if the account info DTO is received and sender has an incoming request.
/// Unknown if account info is sent without adding to friends DB table.
/// DTO is received in manner: GamesHub.RequestAccountInfo(dto);
/// </summary>
public sealed class AccountInfo : HubResponseBase
{
	/// <summary>
	/// Shown in profile and friend views; inherits Reason from HubResponseBase so failures can
	/// travel in the same object.
	/// </summary>
	public long UserId { get; set; }
	public string Name { get; set; }
	public string PhotoUri { get; set; }
	public string? Bio { get; set; }
	public int FriendsCount { get; set; }
	public int FriendsOnlineCount { get; set; }
	public int WinsCount { get; set; }
	public int DefeatsCount { get; set; }
	public int DrawnsCount { get; set; }
	public int WinsWithX { get; set; }
	public int WinsWithO { get; set; }
	public int PlayedThreeXThree { get; set; }
	public int PlayedFiveXFive { get; set; }
	public int PlayedTenXTen { get; set; }
	public int PlayedFifteenXFifteen { get; set; }
	/// <summary>
	/// WinRate is a preformatted string rather than a number, so clients display it as sent.
	/// </summary>
	public string WinRate { get; set; }
	public int TotalGamesPlayed { get; set; }
	/// <summary>
	/// FriendsStatus is relative to the requesting user, so the same account can carry different
	/// values for different viewers.
	/// </summary>
	public FriendsStatus FriendsStatus { get; set; }
	public int Rating { get; set; }

	public bool IsOnline { get; set; }
	/// <summary>
	/// LastSeen is nullable, so an account with no recorded visit carries no value.
	/// </summary>
	public DateTimeOffset? LastSeen { get; set; }
}
