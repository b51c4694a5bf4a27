/*
 * Notification type for a snackbar, with optional extra text.
 */
using Contracts.Enums;

namespace DataTransferObjects.HubResponses;

public class SnackBarInfo
{
	public SnackNotificationType Type { get; set; }
	public string? AdditionalInfo { get; set; }
}
