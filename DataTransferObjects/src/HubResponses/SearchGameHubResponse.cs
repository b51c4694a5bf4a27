/*
 * Hub response telling a client whether a game search is running.
 */
namespace DataTransferObjects.HubResponses;

public sealed class SearchGameHubResponse : HubResponseBase
{
	public bool IsSearching { get; set; }
}
