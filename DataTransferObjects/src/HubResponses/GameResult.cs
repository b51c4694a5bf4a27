/*
 * Final state of a game: its id, result, board summary, winning cells, and winner and loser ids.
 */
using Contracts;
using Contracts.Enums;

namespace DataTransferObjects.HubResponses;

public class GameResult : HubResponseBase
{
	public string? GameId { get; set; }
	public MatchResult MatchResult { get; set; }
	public string? GameBoardResult { get; set; }
	public List<Coordinate> WinLine { get; set; }
	public long WinnerId { get; set; }
	public long LoserId { get; set; }
}
