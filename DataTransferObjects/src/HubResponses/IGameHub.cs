#nullable enable
using Contracts;
using Contracts.Enums;

namespace DataTransferObjects.HubResponses;

/// <summary>
/// Contract for real-time game messages; each method name is the name of the hub message, so
/// renaming one breaks clients that still use the old name.
/// </summary>
public interface IGameHub
{
	#region Online status and game search

	/// <summary>
	/// Send random game search signal.
	/// </summary>
	Task SearchAGame(SearchGameHubResponse response);

	/// <summary>
	/// Online stats hub response.
	/// </summary>
	Task OnlineStats(OnlineStatsHubResponse statsResponse);

	/// <summary>
	/// Game found.
	/// </summary>
	Task GameFound(string gameId);

	/// <summary>
	/// Active games list on player enter.
	/// </summary>
	Task ActiveGames(List<GameInfo> activeGames);

	#endregion


	#region Game results

	/// <summary>
	/// Game finished hub response.
	/// </summary>
	Task GameFinished(GameResult result);

	/// <summary>
	/// Request User's info achievements after GameFinished.
	/// </summary>
	Task AccountInfo(AccountInfo info);

	/// <summary>
	/// User's game results achievements.
	/// Sent to two players in separate events.
	/// When enters the main page, there is requested out last match achieviements to open the match achievements page after sign in from outside the game
	/// </summary>
	Task FinishedGameResults(FinishedGameAchievements achievements);

	#endregion


	#region In-game

	/// <summary>
	/// User made a move.
	/// </summary>
	Task MakeMove(string gameId, Coordinate coordinate);

	/// <summary>
	/// Move made in game.
	/// </summary>
	Task MoveMade(string gameId, MoveInfo moveInfo);

	/// <summary>
	/// Invalid move coordinates or not users move.
	/// </summary>
	Task MoveNotMade(string gameId, MoveNotMadeReason reason);

	#endregion


	#region Friends hub responses

	/// <summary>
	/// User just updated his name and bio.
	/// </summary>
	Task UpdateNameAndBio(string name, string bio);
	/// <summary>
	/// Takes the id of the user to add as a friend.
	/// </summary>
	Task AddAsFriend(long addAsFriendUserId);
	/// <summary>
	/// The parameter name says decline, but the same call removes a friend or declines a request.
	/// </summary>
	Task RemoveFriend(long declineAsFriendUserId);
	/// <summary>
	/// Sends one change to a friend entry; FriendInfo.UpdateType tells the client what changed.
	/// </summary>
	Task FriendUpdate(FriendInfo friendInfo);

	#endregion
	
	
	#region Callers

	/// <summary>
	/// Call to play.
	/// </summary>
	Task IncomingCallToPlay(IncomingCallToPlayRequest request);
	/// <summary>
	/// Tells the inviter how the invite they sent changed status.
	/// </summary>
	Task OutcomingCallToPlayStatusChanged(CallFriendStatus status);
	/// <summary>
	/// Invites the friend with friendUserId to a game played under the given rules.
	/// </summary>
	Task InviteFriendToPlay(GameRules rules, long friendUserId);
	/// <summary>
	/// Answers an incoming invite, matched to it by RequestId.
	/// </summary>
	Task ResponseInviteToPlayRequest(ResponseInviteToPlayRequest response);

	/// <summary>
	/// Close dialog when timer expired.
	/// </summary>
	Task FriendRequestToPlayExpired(ResponseInviteToPlayRequest response);
	
	/// <summary>
	/// Invoke snackbar in dialog
	/// </summary>
	/// <param name="info"></param>
	/// <returns></returns>
	Task SendSnackBar(SnackBarInfo info);
	
	/// <summary>
	/// On game connection StartNewGame
	/// </summary>
	Task DeclineOutcomingPlayRequests();
	
	#endregion


	#region Reactions

	/// <summary>
	/// ToOpponentId and GameId in the DTO pick who gets the reaction and in which game.
	/// </summary>
	Task SendReaction(ReactionDto dto);

	#endregion


	#region Another hub calls

	/// <summary>
	/// Get players tops.
	/// </summary>
	Task GetTopPlayers(PlayersTopDto dto);

	/// <summary>
	/// Player stone set changed.
	/// </summary>
	Task PlayerStoneChanged(PlayerStoneDto dto);

	/// <summary>
	/// Request player stones.
	/// </summary>
	Task RequestPlayerStones();

	/// <summary>
	/// Sends the problem text together with the reported user's id.
	/// </summary>
	Task ReportAProblem(ReportProblemDto dto);

	/// <summary>
	/// Request account deletion.
	/// </summary>
	Task RequestAccountDeletion();

	/// <summary>
	/// Sign out from game.
	/// </summary>
	Task LogOut();

	#endregion
}
