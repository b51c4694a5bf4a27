/*
 * Registers a new account by posting the device name to account/SignUp. The returned login info
 * becomes a SignUpResponse that AppUser uses to store its identity and bearer token. A failure
 * status returns the reason from RequestBase.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using DataTransferObjects;
using XOUser.Abstractions;
using XOUser.Extensions;
using XOUser.Responses;

namespace XOUser.HttpRequests
{
    public class SignUpRequest : RequestBase
    {
        private const string Controller = "account";

        private string _deviceInfo;
        public SignUpRequest(string deviceInfo) : base($"{Controller}/SignUp", HttpMethod.Post)
        {
            _deviceInfo = deviceInfo;

        }

        public override async Task<IResponse> SendRequest(HttpClient httpClient)
        {
            // Only the device name is sent; the reply supplies the user id, login id, name and
            // JWT.
            var dto = new SignUpRequestDto() { DeviceName = _deviceInfo };
            
            StringContent content = new(JsonSerializer.Serialize(dto), Encoding.Default, "application/json");

            HttpRequestMessage request = new()
            {
                Method = Method,
                RequestUri = new Uri(BASE_ADDRESS + MethodName),
                Content = content,

            };

            // An exception thrown here propagates to the UserExtensions helper, which reports it
            // as no connection.
            HttpResponseMessage result = await httpClient.SendAsync(request);

            if (result.IsSuccessStatusCode)
            {
                UserLoginInfoDto userLoginInfoDto = (await result.Content.ReadAsStringAsync()).Deserialize<UserLoginInfoDto>();

                // IsDeleted is not copied here, so it stays false for every sign-up.
                SignUpResponse signUpResponse = new()
                {
                    UserId = userLoginInfoDto.UserId,
                    LoginId = userLoginInfoDto.LoginId,
                    Jwt = userLoginInfoDto.Jwt,
                    Name = userLoginInfoDto.Name
                };

                return signUpResponse;
            }
            else
            {
                return await GetReason(result);
            }
        }
    }
}
