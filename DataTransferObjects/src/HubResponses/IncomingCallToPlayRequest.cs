/*
 * Incoming invite to play from a friend: proposed rules, caller name and photo, and request id.
 */
using Contracts;

namespace DataTransferObjects.HubResponses;

/// <summary>
/// Incoming game request.
/// </summary>
public class IncomingCallToPlayRequest
{
	public GameRules? Rules { get; set; }
	public string? PhotoFileName { get; set; }
	public string? Name { get; set; }
	public string? RequestId { get; set; }
}
