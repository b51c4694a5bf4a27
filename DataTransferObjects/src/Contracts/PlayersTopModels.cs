/*
 * Rows of three leaderboards, by monthly rating, total wins and total rating; each row holds the
 * player's name, id, optional photo file and ranked value.
 */
namespace Contracts.PlayersTopModels;

public class PlayersTopByMonthRating
{
	public string Name { get; set; }
	public long UserId { get; set; }
	public string? PhotoFileName { get; set; }
	public int OlympRating { get; set; }
}

public class PlayersTopByTotalWins
{
	public string Name { get; set; }
	public long UserId { get; set; }
	public string? PhotoFileName { get; set; }
	public int TotalWins { get; set; }
}

public class PlayersTopByTotalRating
{
	public string Name { get; set; }
	public long UserId { get; set; }
	public string? PhotoFileName { get; set; }
	public int TotalRating { get; set; }
}
