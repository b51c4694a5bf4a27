using System.Text.Json.Serialization;

namespace DataTransferObjects;

// See: https://developer.apple.com/documentation/sign_in_with_apple/sign_in_with_apple_js/configuring_your_webpage_for_sign_in_with_apple#3331292

/// <summary>
/// This response is sent by Apple using HTML Form POST. So, you may use [FromForm] attribute on your controller to receive this data.
/// </summary>
public class AppleWebSignInPostbackDto
{
	/// <summary>
	/// The JSON names are lowercase to match the fields Apple posts; renaming them breaks binding.
	/// </summary>
	[JsonPropertyName("state")]
	public string? State { get; set; } // The state value that your server passed in the sign-in request.

	/// <summary>
	/// Code is short-lived, so it should be exchanged for tokens as soon as the postback arrives.
	/// </summary>
	[JsonPropertyName("code")]
	public string Code { get; set; } // A unique authorization code which is valid for five minutes. Use the authorization code to get an access token and a refresh token.
}
