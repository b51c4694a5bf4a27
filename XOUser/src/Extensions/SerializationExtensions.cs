/*
 * Deserializes JSON with one shared options instance that matches property names
 * case-insensitively, so "userId" fills UserId.
 */
using System.Text.Json;

namespace XOUser.Extensions
{
    public static class SerializationExtensions
    {
        private static JsonSerializerOptions IgnoreCaseSensitiveOption = new JsonSerializerOptions()
        {
            PropertyNameCaseInsensitive = true
        };

        public static T Deserialize<T>(this string json)
        {
            return JsonSerializer.Deserialize<T>(json, IgnoreCaseSensitiveOption);
        }
    }
}
