/*
 * Online counters sent to clients, each carried as text, not numbers.
 */
namespace DataTransferObjects.HubResponses;

public sealed class OnlineStatsHubResponse : HubResponseBase
{
	public string? OnlineCount { get; set; }
	public string? SearchingGameCount { get; set; }
	public string PlayingNow { get; set; }
}
