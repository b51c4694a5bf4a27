/*
 * Holds the signed-in user's identity and token, and sends requests through the HttpClient
 * inherited from UserBase. Sign-up and Apple sign-in go through the UserExtensions helpers, which
 * turn exceptions into a NotSuccessResponse. On a usable SignUpResponse the identity fields are
 * filled and the JWT is set as the client's bearer header, so later requests carry it. SignOut
 * clears that state and disposes the client.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using XOUser.Abstractions;
using XOUser.Extensions;
using XOUser.Responses;

namespace XOUser;

public class AppUser : UserBase, IUser
{
    public long Id { get; private set; }
    public string Name { get; private set; }
    public string JwtToken { get; private set; }
    public long LoginId { get; set; }
    public event Action SignedOut;

    public void InitializeAppUser(long id, string name, string jwtToken, long loginId)
    {
        Id = id;
        Name = name;
        JwtToken = jwtToken;
        LoginId = loginId;

        AuthorizeHttpClient(jwtToken);
    }

    public void SignOut()
    {
        Id = 0;
        Name = null;
        JwtToken = null;
        LoginId = 0;

        // The readonly client is disposed, not replaced, so this instance cannot send further
        // requests; later calls through the extension helpers come back as a NotSuccessResponse.
        HttpClient.Dispose();
        SignedOut?.Invoke();
    }

    /// <summary>
    /// Returns true only for a SignUpResponse, and the failure reason is dropped.
    /// </summary>
    public async Task<bool> SignUp(string deviceInfo)
    {
        var response = await this.SendSignUpRequest(deviceInfo);

        if (response is SignUpResponse success)
        {
            Id = success.UserId;
            Name = success.Name;
            LoginId = success.LoginId;
            JwtToken = success.Jwt;

            AuthorizeHttpClient(success.Jwt);

            return true;
        }

        return false;
    }

    public async Task<IResponse> SignInWithApple(string deviceInfo, string email, string name, string userId, string idToken, string authCode)
    {
        var response = await this.SignInWithAppleAsync(deviceInfo, email, name, userId, idToken, authCode);
        if (response is SignUpResponse success)
        {
            // A deleted account is returned without being authorized, so the caller must check
            // IsDeleted.
            if (success.IsDeleted == false)
            {
                AuthorizeUser(success.UserId, success.Name, success.LoginId, success.Jwt);
            }
            return success;
        }
        else
        {
            return response;
        }
    }

    public void AuthorizeUser(long userId, string name, long loginId, string jwt)
    {
        Id = userId;
        Name = name;
        LoginId = loginId;
        JwtToken = jwt;

        AuthorizeHttpClient(jwt);
    }
    public void AuthorizeUser(string userId, string name, string loginId, string jwt)
    {
        // Both values must parse as long: "42" does, "abc" throws. With ||, a bad userId throws
        // before loginId is parsed.
        if (!long.TryParse(userId, out long tryUserId) ||
           !long.TryParse(loginId, out long tryLoginId))
        {
            throw new Exception("Invalid values");
        }

        AuthorizeUser(tryUserId, name, tryLoginId, jwt);
    }

    public async Task<TResponse> MakeRequest<TResponse>(IRequest<TResponse> request)
    {
        return await request.SendRequest(HttpClient);
    }
}
