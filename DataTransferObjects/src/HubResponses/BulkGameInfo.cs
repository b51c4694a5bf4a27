/*
 * An empty class with only a parameterless constructor and no members.
 */
namespace DataTransferObjects.HubResponses;

#nullable disable
public sealed class BulkGameInfo
{
	public BulkGameInfo()
	{
	}
}
