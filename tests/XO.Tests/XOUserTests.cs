/*
 * Runs the stub game server in process and drives the user client library and the game hub
 * directly, with no app: tokens, Apple sign-in of a deleted account, friend requests and search,
 * game history paging and filters, and photo upload. ServerFixture starts one server per test
 * class on a free local port, with extra arguments from subclasses. Player pairs a signed-up
 * AppUser with a hub connection whose ActiveGames pushes queue in a channel. Play pairs two
 * Players on 3x3 and makes their moves in turn, and other test classes reuse it.
 * RequestBase.BASE_ADDRESS is static, so each entry point sets it before using AppUser.
 */
using System.Threading.Channels;
using Contracts;
using Contracts.Enums;
using DataTransferObjects.HubResponses;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using XOUser;
using XOUser.Abstractions;
using XOUser.Extensions;
using XOUser.Responses;

namespace XO.Tests;

public class ServerFixture : IAsyncLifetime
{
    public WebApplication App;
    public string Url;
    protected virtual string[] Options => [];
    /// <summary>
    /// Resolved from the running server's services, so tests read the same accounts the server
    /// writes.
    /// </summary>
    public GameServerStub.Store Store => App.Services.GetRequiredService<GameServerStub.Store>();

    public async Task InitializeAsync()
    {
        // Port 0 lets the operating system choose a free port; subclass options follow the fixed
        // arguments.
        App = GameServerStub.Server.Create(["--urls", "http://127.0.0.1:0", .. Options]);
        await App.StartAsync();
        // The address actually bound, port included.
        Url = App.Urls.First();
    }

    public async Task DisposeAsync() => await App.DisposeAsync();
}

/// <summary>A signed-up user with a hub connection, as the app has them.</summary>
sealed class Player
{
    public AppUser User = new();
    public HubConnection Hub;
    /// <summary>
    /// Unbounded, so a push that comes before anyone reads is kept; each item is one full list of
    /// active games.
    /// </summary>
    public Channel<List<GameInfo>> Games = Channel.CreateUnbounded<List<GameInfo>>();

    public static async Task<Player> Create(string url)
    {
        var p = new Player();
        // Static and process-wide, so every AppUser created afterwards talks to this server.
        RequestBase.BASE_ADDRESS = url + "/api/";
        Assert.True(await p.User.SignUp("test device"));
        p.Hub = await Connect(url, p.User.JwtToken);
        p.Hub.On<List<GameInfo>>("ActiveGames", g => p.Games.Writer.TryWrite(g));
        return p;
    }

    public static async Task<HubConnection> Connect(string url, string jwt)
    {
        // The JWT goes to the hub as the access token when connecting.
        var hub = new HubConnectionBuilder().WithUrl(url + "/gamehub", o => o.AccessTokenProvider = () => Task.FromResult(jwt)).Build();
        await hub.StartAsync();
        return hub;
    }
}

public class XOUserTests : IClassFixture<ServerFixture>
{
    readonly string _url;

    public XOUserTests(ServerFixture server)
    {
        _url = server.Url;
        RequestBase.BASE_ADDRESS = _url + "/api/";
    }

    [Fact]
    public async Task SignUpTokenIsAdmittedAndAnUnknownOneRefused()
    {
        var user = new AppUser();
        Assert.True(await user.SignUp("test device"));
        Assert.IsType<FriendsResponse>(await user.GetFriends(user.Id));

        // Authorizing the same user again replaces the token it sends.
        var token = user.JwtToken;
        user.AuthorizeUser(user.Id, user.Name, user.LoginId, "unknown");
        // A token the server does not know is refused.
        Assert.IsType<NotSuccessResponse>(await user.GetFriends(user.Id));
        user.AuthorizeUser(user.Id, user.Name, user.LoginId, token);
        Assert.IsType<FriendsResponse>(await user.GetFriends(user.Id));

        var stranger = new AppUser();
        stranger.AuthorizeUser(user.Id, user.Name, user.LoginId, "unknown");
        var refused = Assert.IsType<NotSuccessResponse>(await stranger.GetFriends(user.Id));
        // Another client with a token the server does not know is refused too, and the reason
        // names Unauthorized.
        Assert.Contains("Unauthorized", refused.Reason);
    }

    [Fact]
    public async Task SignInWithAppleReportsADeletedAccount()
    {
        var first = Assert.IsType<SignUpResponse>(await new AppUser().SignInWithApple("dev", "ann@mail", "Ann", "apple-ann", "id", "code"));
        Assert.False(first.IsDeleted);
        var hub = await Player.Connect(_url, first.Jwt);
        await hub.InvokeAsync("RequestAccountDeletion");
        await hub.DisposeAsync();

        var user = new AppUser();
        // The second sign-in carries only the Apple user id, with no mail or name.
        var again = Assert.IsType<SignUpResponse>(await user.SignInWithApple("dev", null, null, "apple-ann", "id", "code"));
        Assert.True(again.IsDeleted);
        Assert.Equal(first.UserId, again.UserId);
        // A deleted account gets no token on this client.
        Assert.Null(user.JwtToken);
    }

    [Fact]
    public async Task FriendsAndGlobalSearchFollowRequests()
    {
        var a = await Player.Create(_url);
        var b = await Player.Create(_url);
        await a.Hub.InvokeAsync("AddAsFriend", b.User.Id);

        var incoming = Assert.IsType<FriendsResponse>(await b.User.GetFriends(b.User.Id)).FriendList;
        // Until answered, the request shows for b as received, while a's list has no b.
        Assert.Equal(FriendUpdateType.FriendRequestRecieved, Assert.Single(incoming, f => f.Id == a.User.Id).UpdateType);
        Assert.DoesNotContain(Assert.IsType<FriendsResponse>(await b.User.GetFriends(a.User.Id)).FriendList, f => f.Id == b.User.Id);

        await b.Hub.InvokeAsync("AddAsFriend", a.User.Id);
        var friends = Assert.IsType<FriendsResponse>(await b.User.GetFriends(a.User.Id)).FriendList;
        // Asking back turns it into an accepted friendship, the only entry in a's list.
        Assert.Equal(FriendUpdateType.FriendRequestAccepted, Assert.Single(friends).UpdateType);

        var found = Assert.IsType<FriendsResponse>(await a.User.GlobalSearch(b.User.Name)).FriendList;
        Assert.Equal(b.User.Id, Assert.Single(found).Id);
    }

    [Fact]
    public async Task GamesHistoryPagesAndFilters()
    {
        var a = await Player.Create(_url);
        var b = await Player.Create(_url);
        // a plays X: a wins, a draw, b wins, a wins.
        await Play(a, b, (0, 0), (1, 0), (0, 1), (1, 1), (0, 2));
        // X at (0,0), (0,2), (1,0), (2,1), (2,2) and O at (0,1), (1,1), (1,2), (2,0) leave no
        // line, so this game is the draw.
        await Play(a, b, (0, 0), (0, 1), (0, 2), (1, 1), (1, 0), (1, 2), (2, 1), (2, 0), (2, 2));
        // O completes the middle row on the sixth move, so b wins.
        await Play(a, b, (0, 0), (1, 0), (0, 1), (1, 1), (2, 2), (1, 2));
        await Play(a, b, (0, 0), (1, 0), (0, 1), (1, 1), (0, 2));

        // Page size 3 from cursor 0 with no outcome filter lists newest first: the fourth game
        // won, the third lost, the second drawn.
        var page1 = Assert.IsType<GamesHistoryResponse>(await a.User.GetGamesHistory(a.User.Id, 3, 0, MatchOutcome.None)).GamesHistory;
        Assert.Equal([MatchOutcome.Win, MatchOutcome.Defeat, MatchOutcome.Draw], page1.Select(g => g.MatchOutcome));
        // Passing the last PermanentId as cursor gives the older games, here only the first, won.
        var page2 = Assert.IsType<GamesHistoryResponse>(await a.User.GetGamesHistory(a.User.Id, 3, page1.Last().PermanentId, MatchOutcome.None)).GamesHistory;
        Assert.Equal(MatchOutcome.Win, Assert.Single(page2).MatchOutcome);
        Assert.True(page2[0].PermanentId < page1.Last().PermanentId);

        var wins = Assert.IsType<GamesHistoryResponse>(await a.User.GetGamesHistory(a.User.Id, 10, 0, MatchOutcome.Win)).GamesHistory;
        Assert.Equal(2, wins.Count);
        // a's client reads b's history: b lost games one and four, both won by a.
        var defeats = Assert.IsType<GamesHistoryResponse>(await a.User.GetGamesHistory(b.User.Id, 10, 0, MatchOutcome.Defeat)).GamesHistory;
        Assert.Equal(2, defeats.Count);
        Assert.All(defeats, g => Assert.Equal(a.User.Id, g.WinnerOrFirstPlayerId));
    }

    [Fact]
    public async Task SetPhotoKeepsTheBytes()
    {
        var user = new AppUser();
        Assert.True(await user.SignUp("test device"));
        byte[] photo = [1, 2, 3, 4];

        var set = Assert.IsType<SetPhotoResponse>(await user.SetPhoto(photo));
        using var http = new HttpClient();
        // Fetching by the returned file name gives back the same four bytes.
        Assert.Equal(photo, await http.GetByteArrayAsync(_url + "/api/account/getphoto?filename=" + set.FileName));
    }

    /// <summary>Pairs a (X, first to move) with b on 3x3 and makes the moves in turn.</summary>
    internal static async Task Play(Player a, Player b, params (byte Row, byte Col)[] moves)
    {
        var rules = GameRules.GetRulesFromUserSettings("3x3");
        // a searches first, so it plays X and moves first.
        await a.Hub.InvokeAsync("SearchAGame", rules);
        await b.Hub.InvokeAsync("SearchAGame", rules);
        // A read that waits longer than 10 seconds is cancelled and fails the test.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        // Reading b's push as well keeps it from being taken for the next game by a later Play.
        var game = Assert.Single(await a.Games.Reader.ReadAsync(timeout.Token));
        await b.Games.Reader.ReadAsync(timeout.Token);
        // Even moves are a's and odd ones b's; each call waits until the server has handled the
        // move.
        for (int i = 0; i < moves.Length; i++)
            await (i % 2 == 0 ? a : b).Hub.InvokeAsync("MakeMove", game.GameId, new Coordinate(moves[i].Row, moves[i].Col));
    }
}
