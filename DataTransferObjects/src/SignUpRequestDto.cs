/*
 * Sign-up request carrying only an optional device name.
 */
namespace DataTransferObjects;

public class SignUpRequestDto
{
	public string? DeviceName { get; set; }
}
