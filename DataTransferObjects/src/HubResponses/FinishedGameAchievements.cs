/*
 * Reports one finished game to a player: temporary and permanent game ids, outcome, rating change,
 * result text, both players' labels and ids, creation time, opponent photo, game type and
 * abandonment.
 */
using System;
using Contracts.Enums;

namespace DataTransferObjects.HubResponses;

public class FinishedGameAchievements
{
	public string TemporaryGameId { get; set; }
	public long PermanentId { get; set; }
	public MatchOutcome MatchOutcome { get; set; }
	public int RatingDifference { get; set; }
	public string GameResultString { get; set; }
	public string WinnerOrFirstPlayerLabel { get; set; }
	public string LoserOrSecondPlayerLabel { get; set; }
	/// <summary>
	/// These ids pair by position with the two labels above.
	/// </summary>
	public long WinnerOrFirstPlayerId { get; set; }
	public long LoserOrSecondPlayerId { get; set; }
	public DateTimeOffset DateCreated { get; set; }
	public string? OpponentPhotoFileName { get; set; }
	public bool IsAbandoned { get; set; }
	public GameType GameType { get; set; }
}
