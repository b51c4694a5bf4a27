/*
 * A reaction sent to an opponent in a game: built-in type or custom text.
 */
using Contracts.Enums;

namespace DataTransferObjects.HubResponses;

public class ReactionDto
{
	public ReactionType Reaction { get; set; }
	public string? CustomReaction { get; set; }
	public long ToOpponentId { get; set; }
	public string GameId { get; set; }
}
