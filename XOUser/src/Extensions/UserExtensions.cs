/*
 * Wraps each AppUser server call in a helper that builds the matching request object, runs it
 * through MakeRequest and returns its IResponse. Every helper has the same shape. A failure status
 * comes back from the request as a NotSuccessResponse. Any exception thrown while sending or
 * reading is caught and replaced by a NotSuccessResponse with a fixed no-connection reason.
 * Callers therefore get no exception from these methods and tell outcomes apart by the concrete
 * response type.
 */
using System;
using System.Threading.Tasks;
using Contracts.Enums;
using XOUser.Abstractions;
using XOUser.HttpRequests;
using XOUser.Responses;

namespace XOUser.Extensions
{
    public static class UserExtensions
    {
        public static async Task<IResponse> SendSignUpRequest(this AppUser user, string deviceInfo)
		{
			try
			{
				return await user.MakeRequest<IResponse>(new SignUpRequest(deviceInfo));
			}
			catch
			{
				return new NotSuccessResponse { Reason = "No connection to the server" };
			}
		}

		public static async Task<IResponse> SignInWithAppleAsync(this AppUser user,
		string deviceInfo, string email, string name, string userId, string idToken, string authCode)
		{
			try
			{
				return await user.MakeRequest<IResponse>(new SignInWithAppleRequest(deviceInfo, email, name, userId, idToken, authCode));
			}
			catch
			{
				return new NotSuccessResponse { Reason = "No connection to the server" };
			}
		}

        public static async Task<IResponse> SetPhoto(this AppUser user, byte[] photo)
        {
            try
            {
                return await user.MakeRequest<IResponse>(new SetPhotoRequest(photo));
            }
            catch
            {
                return new NotSuccessResponse { Reason = "No connection to the server" };
            }
        }

        /// <summary>
        /// howMany and lastIdExcluding go straight into the query string; see
        /// GetGameHistoryRequest.
        /// </summary>
        public static async Task<IResponse> GetGamesHistory(this AppUser user, long gamesForUserId, int howMany, long lastIdExcluding, MatchOutcome filter)
        {
            try
            {
                return await user.MakeRequest<IResponse>(new GetGameHistoryRequest(gamesForUserId, howMany, lastIdExcluding, filter));
            }
            catch
            {
                return new NotSuccessResponse { Reason = "No connection to the server" };
            }
        }

        public static async Task<IResponse> GetFriends(this AppUser user, long userId)
        {
            try
            {
                return await user.MakeRequest<IResponse>(new GetFriendsRequest(userId));
            }
            catch
            {
                return new NotSuccessResponse { Reason = "No connection to the server" };
            }
        }

        public static async Task<IResponse> GlobalSearch(this AppUser user, string query)
        {
            try
            {
                return await user.MakeRequest<IResponse>(new GlobalSearchRequest(query));
            }
            catch
            {
                return new NotSuccessResponse { Reason = "No connection to the server" };
            }
        }
    }
}
