/*
 * Complaint about a user: their id and the problem text.
 */
namespace DataTransferObjects.HubResponses;

public class ReportProblemDto
{
	public long ReportedUserId { get; set; }
	public string Problem { get; set; }
}
