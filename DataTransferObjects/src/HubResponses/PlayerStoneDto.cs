namespace DataTransferObjects.HubResponses;

/// <summary>
/// Both emoji strings are nullable, so either stone may be missing.
/// </summary>
public class PlayerStoneDto
{
	/// <summary>
	/// X stones emoji icon.
	/// </summary>
	public string? XStoneEmojiString { get; set; }

	/// <summary>
	/// O stones emoji icon.
	/// </summary>
	public string? OStoneEmojiString { get; set; }
}
