/*
 * Successful result of GetGameHistoryRequest, holding the deserialized finished-game entries.
 */
using DataTransferObjects.HubResponses;
using System.Collections.Generic;
using XOUser.Abstractions;

namespace XOUser.Responses
{
	public sealed class GamesHistoryResponse : IResponse
	{
		public List<FinishedGameAchievements> GamesHistory { get; set; }
	}
}
