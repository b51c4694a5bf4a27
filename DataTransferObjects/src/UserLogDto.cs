/*
 * Client error report: message, stack trace and optional extra context.
 */
namespace DataTransferObjects;

public class UserLogDto
{
	public string? Message { get; set; }
	public string? StackTrace { get; set; }
	public string? AdditionalInfo { get; set; }
}
