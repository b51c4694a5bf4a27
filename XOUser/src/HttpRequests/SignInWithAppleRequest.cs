/*
 * Posts the Apple sign-in data to account/SignInWithApple and maps the returned login info into a
 * SignUpResponse, including whether the account is deleted. A failure status yields the reason
 * from RequestBase. AppUser.SignInWithApple uses the IsDeleted flag to decide whether to
 * authorize.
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

namespace XOUser.HttpRequests;

public class SignInWithAppleRequest : RequestBase
{
    private const string Controller = "account";

    /// <summary>
    /// The constructor takes email before name, unlike this field order, so assignments go by name,
    /// not position.
    /// </summary>
    private string _deviceInfo, _name, _email, _userId, _idToken, _authCode;


    public SignInWithAppleRequest(string deviceInfo, string email, string name, string userId, string idToken, string authCode)
        : base($"{Controller}/SignInWithApple", HttpMethod.Post)
    {
        _deviceInfo = deviceInfo;
        _name = name;
        _userId = userId;
        _idToken = idToken;
        _authCode = authCode;
        _email = email;
    }

    public override async Task<IResponse> SendRequest(HttpClient httpClient)
    {
        // Built at send time. _deviceInfo becomes DeviceName and _authCode becomes
        // AuthorizationCode.
        AppleSignInDto signInInfoDto = new()
        {
            AuthorizationCode = _authCode,
            DeviceName = _deviceInfo,
            UserId = _userId,
            IdToken = _idToken,
            Name = _name,
            Email = _email
        };

        StringContent content = new(JsonSerializer.Serialize(signInInfoDto), Encoding.Default, "application/json");

        HttpRequestMessage request = new()
        {
            Method = Method,
            RequestUri = new Uri(BASE_ADDRESS + MethodName),
            Content = content,

        };

        HttpResponseMessage result = await httpClient.SendAsync(request);

        if (result.IsSuccessStatusCode)
        {
            UserLoginInfoDto dto = (await result.Content.ReadAsStringAsync()).Deserialize<UserLoginInfoDto>();

            // Unlike SignUpRequest, this copies IsDeletedAccount into IsDeleted; AppUser skips
            // authorization when it is true.
            SignUpResponse response = new()
            {
                UserId = dto.UserId,
                LoginId = dto.LoginId,
                Jwt = dto.Jwt,
                Name = dto.Name,
                IsDeleted = dto.IsDeletedAccount
            };

            return response;
        }
        else
        {
            return await GetReason(result);
        }
    }
}
