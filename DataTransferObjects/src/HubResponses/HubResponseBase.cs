/*
 * Base for hub responses; Reason carries optional explanatory text.
 */
namespace DataTransferObjects.HubResponses;

public abstract class HubResponseBase
{
	public string? Reason { get; set; }
}
