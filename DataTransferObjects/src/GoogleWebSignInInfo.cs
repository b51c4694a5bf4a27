/*
 * Holds Google web sign-in tokens, read from the snake_case JSON keys access_token and id_token;
 * either may be null.
 */
using System.Text.Json.Serialization;

namespace DataTransferObjects;

// See: https://developers.google.com/identity/protocols/oauth2/javascript-implicit-flow#oauth-2.0-endpoints_1

public class GoogleWebSignInInfo
{
	[JsonPropertyName("access_token")]
	public string? AccessToken { get; set; }

	[JsonPropertyName("id_token")]
	public string? IdToken { get; set; }
}
