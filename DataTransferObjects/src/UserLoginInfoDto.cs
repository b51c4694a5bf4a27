namespace DataTransferObjects;

/// <summary>
/// User login info DTO.
/// </summary>
public class UserLoginInfoDto
{
	/// <summary>
	/// UserId and LoginId are separate values; one user may hold several logins.
	/// </summary>
	public long UserId { get; set; }
	public long LoginId { get; set; }
	public string Name { get; set; }
	public string Jwt { get; set; }
	public bool IsDeletedAccount { get; set; }
}
