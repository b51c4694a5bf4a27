/*
 * Failure result carrying a readable reason text for the caller.
 */
using XOUser.Abstractions;

namespace XOUser.Responses
{
    public class NotSuccessResponse : IResponse
    {
        public string Reason { get; set; }
    }
}
