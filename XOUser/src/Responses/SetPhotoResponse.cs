/*
 * Successful photo upload result holding the server's reply text.
 */
using XOUser.Abstractions;

namespace XOUser.Responses
{
    public class SetPhotoResponse : IResponse
    {
        public string FileName { get; set; }
    }
}
