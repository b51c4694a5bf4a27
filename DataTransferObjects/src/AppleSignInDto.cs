/*
 * Apple sign-in payload: required identity token and user id, optional name, email, code and
 * device.
 */
namespace DataTransferObjects;

public class AppleSignInDto
{
	public string? Name { get; set; }
	public string? Email { get; set; }
	public string IdToken { get; set; }
	public string? AuthorizationCode { get; set; }
	public string UserId { get; set; }
	public string? DeviceName { get; set; }
}
