/*
 * Requests a page of a user's finished games with a GET to game/GetListOfGames. The paging and
 * filter values go in the query string, and the result is wrapped in a GamesHistoryResponse.
 */
using Contracts.Enums;
using DataTransferObjects.HubResponses;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using XOUser.Abstractions;
using XOUser.Extensions;
using XOUser.Responses;

namespace XOUser.HttpRequests
{
    public sealed class GetGameHistoryRequest : RequestBase
	{
		private const string Controller = "game";

		private long gamesOfUserId;
		private int howMany;
		private long lastIdExcluding;
		private MatchOutcome filter;


		public GetGameHistoryRequest(long gamesOfUserId, int howMany, long lastIdExcluding, MatchOutcome filter) : base($"{Controller}/GetListOfGames", HttpMethod.Get)
		{
			this.gamesOfUserId = gamesOfUserId;
			this.howMany = howMany;
			this.lastIdExcluding = lastIdExcluding;
			this.filter = filter;
		}

		public override async Task<IResponse> SendRequest(HttpClient httpClient)
		{
			// Field names become parameter names via nameof. For example, user 7, 20 games and
			// lastIdExcluding 0 give "?gamesOfUserId=7&howMany=20&lastIdExcluding=0&filter="
			// followed by the enum's member name, because interpolation prints an enum by name.
			string options = $"?{nameof(gamesOfUserId)}={gamesOfUserId}&{nameof(howMany)}={howMany}&{nameof(lastIdExcluding)}={lastIdExcluding}&{nameof(filter)}={filter}";

			HttpRequestMessage request = new(Method, BASE_ADDRESS + MethodName + options);

			HttpResponseMessage result = await httpClient.SendAsync(request);

			if (result.IsSuccessStatusCode == false)
				return await GetReason(result);

			var gamesHistory = (await result.Content.ReadAsStringAsync()).Deserialize<List<FinishedGameAchievements>>();

			GamesHistoryResponse response = new()
			{
				GamesHistory = gamesHistory
			};

			return response;
		}
	}
}
