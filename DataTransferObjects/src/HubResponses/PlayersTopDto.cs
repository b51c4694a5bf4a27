/*
 * Player leaderboards ranked by monthly rating, total wins and total rating, with the time they
 * were last updated.
 */
using Contracts.PlayersTopModels;

namespace DataTransferObjects.HubResponses;

public class PlayersTopDto
{
	public List<PlayersTopByMonthRating> PlayersTopByMonthRating { get; set; }
	public List<PlayersTopByTotalWins> PlayersTopByTotalWins { get; set; }
	public List<PlayersTopByTotalRating> PlayersTopByTotalRating { get; set; }
	public DateTimeOffset LastTimeUpdated { get; set; }
}
