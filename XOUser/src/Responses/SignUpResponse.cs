/*
 * Login result shared by sign-up and Apple sign-in; sign-up leaves IsDeleted false.
 */
using XOUser.Abstractions;
using XOUser.HttpRequests;

namespace XOUser.Responses
{
    public class SignUpResponse : IResponse
    {
        public long UserId { get; set; }
        public long LoginId { get; set; }
        public string Name { get; set; }
        public string Jwt { get; set; }
        public bool IsDeleted { get; set; }
    }
}
