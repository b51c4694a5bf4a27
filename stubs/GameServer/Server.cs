// Plain stand-in for the XO game server (SignalR hub at /gamehub, HTTP API under /api, Maintenance.txt)
// and its sign-in services (Apple and Google, whose `code` names the account): in memory, on loopback.
using System.Collections.Concurrent;
using System.Security.Claims;
using Contracts;
using Contracts.Enums;
using Contracts.Extensions;
using Contracts.PlayersTopModels;
using DataTransferObjects;
using DataTransferObjects.HubResponses;
using Microsoft.AspNetCore.SignalR;

namespace GameServerStub;

public static class Server
{
    /// <summary>
    /// Own options: --maintenance, --turn-seconds N (60), --invite-seconds N (15); the rest go to ASP.NET Core (--urls).
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var rest = args.ToList();
        bool maintenance = rest.Remove("--maintenance");
        int Option(string name, int value)
        {
            int i = rest.IndexOf(name);
            if (i < 0) return value;
            value = int.Parse(rest[i + 1]);
            rest.RemoveRange(i, 2);
            return value;
        }
        int turnSeconds = Option("--turn-seconds", 60), inviteSeconds = Option("--invite-seconds", 15);

        var builder = WebApplication.CreateBuilder(rest.ToArray());
        builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
        builder.Services.AddSignalR();
        builder.Services.AddSingleton(sp => new Store(sp.GetRequiredService<IHubContext<GameHub>>(), turnSeconds, inviteSeconds));
        var app = builder.Build();
        var s = app.Services.GetRequiredService<Store>();

        string[] open = ["signup", "signinwithapple", "applesignin", "googlesignin", "postlog", "getphoto"];
        app.Use(async (c, next) =>
        {
            string path = c.Request.Path.Value!.ToLowerInvariant();
            bool hub = path.StartsWith("/gamehub");
            if (hub && maintenance) { c.Response.StatusCode = 503; return; }
            var me = s.Who(c);
            if (me == null && (hub || path.StartsWith("/api/") && !open.Contains(path.Split('/').Last()))) { c.Response.StatusCode = 401; return; }
            if (me != null) c.User = new ClaimsPrincipal(new ClaimsIdentity([new Claim(ClaimTypes.NameIdentifier, me.Id.ToString())], "token"));
            await next();
        });

        app.MapGet("/Maintenance.txt", () => maintenance ? "1" : "0");
        app.MapPost("/api/account/SignUp", (SignUpRequestDto d) => s.Get(() => s.SignIn(s.NewAccount(null), "sign-up, " + d.DeviceName)));
        app.MapPost("/api/account/SignInWithApple", (AppleSignInDto d) => s.Get(() => s.SignIn(s.FindOrCreate("apple:" + d.UserId, d.Name), "Apple")));
        foreach (var how in new[] { "Apple", "Google" })
            app.MapMethods($"/api/account/{how}SignIn", ["GET", "POST"], async (HttpContext c) =>
            {
                string code = c.Request.HasFormContentType ? (await c.Request.ReadFormAsync())["code"] : c.Request.Query["code"];
                // Here the code itself is both the login key and the name, so one code always
                // reaches one account; Apple and Google instead issue a single-use authorization
                // code that has to be exchanged for tokens naming the account.
                var d = s.Get(() => s.SignIn(s.FindOrCreate(code, code), how));
                return Results.Redirect($"xochatbot://#UserId={d.UserId}&Name={Uri.EscapeDataString(d.Name)}&LoginId={d.LoginId}&Jwt={d.Jwt}&IsDeleted={d.IsDeletedAccount}");
            });
        app.MapGet("/api/account/GetFriends", (long userId, HttpContext c) => s.Get(() => s.Friends(s.Me(c), userId)));
        app.MapGet("/api/Game/GlobalSearch", (string query, HttpContext c) => s.Get(() => s.Search(s.Me(c), query ?? "")));
        app.MapGet("/api/game/GetListOfGames", (long gamesOfUserId, int howMany, long lastIdExcluding, MatchOutcome filter) =>
            s.Get(() => s.History(gamesOfUserId, howMany, lastIdExcluding, filter)));
        app.MapPost("/api/account/SetPhoto", (PhotoDto d, HttpContext c) => s.Get(() =>
        {
            var name = Guid.NewGuid().ToString("N") + ".jpg";
            s.Photos[name] = d.Bytes;
            return s.Me(c).Photo = name;
        }));
        app.MapGet("/api/account/getphoto", (string filename) =>
            s.Photos.TryGetValue(filename ?? "", out var bytes) ? Results.File(bytes, "image/jpeg") : Results.NotFound());
        app.MapPost("/api/account/PostLog", (UserLogDto d) => Console.WriteLine($"log: {d.Message} {d.AdditionalInfo}"));
        app.MapHub<GameHub>("/gamehub");
        return app;
    }
}

public class Account
{
    public long Id;
    public string Name, Bio, Photo, XStone = EmojiStones.XStones[0], OStone = EmojiStones.OStones[0];
    public bool Deleted;
    public int Connections, Rating = 1000, Wins, Defeats, Draws, WinsX, WinsO;
    public int[] Played = new int[4];
    public DateTimeOffset? LastSeen;
    public HashSet<long> Friends = [], Sent = [];
}

public class Game
{
    public string Id = Guid.NewGuid().ToString("N"), XStone, OStone;
    public GameType Type;
    public int Size, InARow;
    public Account P1, P2;
    public long Turn;
    public Stone?[,] Board;
    public List<MoveInfo> Moves = [];
    public DateTimeOffset Created = DateTimeOffset.UtcNow;
}

/// <summary>A finished game: First/Second are the winner and loser, or the first and second player of a draw.</summary>
public record Finished(long Id, Game G, Account First, Account Second, string FirstLabel, string SecondLabel, bool Draw, int Diff, bool Abandoned, string Board);

public record Invite(string Id, Account From, Account To, GameRules Rules);

public class Store(IHubContext<GameHub> hub, int turnSeconds, int inviteSeconds)
{
    public readonly ConcurrentDictionary<long, Account> Accounts = new();
    public readonly ConcurrentDictionary<string, Account> Tokens = new();
    public readonly ConcurrentDictionary<string, byte[]> Photos = new();
    readonly Dictionary<string, Account> logins = [];
    readonly List<(Account A, GameRules Rules)> searching = [];
    readonly Dictionary<string, Game> games = [];
    readonly List<Finished> finished = [];
    readonly Dictionary<string, Invite> invites = [];
    readonly SemaphoreSlim gate = new(1, 1);
    long lastId, lastLogin;
    string lastStats;

    public async Task Run(Func<Task> f)
    {
        await gate.WaitAsync();
        try { await f(); } finally { gate.Release(); }
    }

    public T Get<T>(Func<T> f)
    {
        gate.Wait();
        try { return f(); } finally { gate.Release(); }
    }

    IClientProxy To(Account a) => hub.Clients.User(a.Id.ToString());
    IClientProxy Both(Game g) => hub.Clients.Users(g.P1.Id.ToString(), g.P2.Id.ToString());

    public Account Who(HttpContext c)
    {
        string header = c.Request.Headers.Authorization;
        string token = header?.StartsWith("Bearer ") == true ? header[7..] : c.Request.Query["access_token"];
        return token != null && Tokens.TryGetValue(token, out var a) && !a.Deleted ? a : null;
    }

    public Account Me(HttpContext c) => Accounts[long.Parse(c.User.FindFirstValue(ClaimTypes.NameIdentifier)!)];

    public Account NewAccount(string name)
    {
        var a = new Account { Id = ++lastId };
        a.Name = string.IsNullOrWhiteSpace(name) ? $"Player{a.Id}" : name;
        return Accounts[a.Id] = a;
    }

    public Account FindOrCreate(string login, string name) => logins.TryGetValue(login, out var a) ? a : logins[login] = NewAccount(name);

    public UserLoginInfoDto SignIn(Account a, string how)
    {
        string jwt = "";
        if (!a.Deleted) Tokens[jwt = Guid.NewGuid().ToString("N")] = a;
        Console.WriteLine($"sign-in ({how}): {a.Name} #{a.Id}{(a.Deleted ? ", deleted" : "")}");
        return new() { UserId = a.Id, LoginId = ++lastLogin, Name = a.Name, Jwt = jwt, IsDeletedAccount = a.Deleted };
    }

    FriendsStatus Status(Account me, Account a) => me.Friends.Contains(a.Id) ? FriendsStatus.Friends
        : me.Sent.Contains(a.Id) ? FriendsStatus.WaitingForFriendApprove
        : a.Sent.Contains(me.Id) ? FriendsStatus.WaitingForYourApprove : FriendsStatus.NotFriends;

    FriendInfo Info(Account a, FriendUpdateType type) => new()
    {
        Id = a.Id, Name = a.Name, PhotoFileName = a.Photo, LastSeen = a.LastSeen, IsOnline = a.Connections > 0, UpdateType = type
    };

    /// <summary>A search result's UpdateType tells the relation: a friend, a request either way, else online or offline.</summary>
    FriendInfo Info(Account me, Account a) => Info(a, Status(me, a) switch
    {
        FriendsStatus.Friends => FriendUpdateType.FriendRequestAccepted,
        FriendsStatus.WaitingForFriendApprove => FriendUpdateType.FriendRequestSent,
        FriendsStatus.WaitingForYourApprove => FriendUpdateType.FriendRequestRecieved,
        _ => a.Connections > 0 ? FriendUpdateType.CameOnline : FriendUpdateType.CameOffline
    });

    public List<FriendInfo> Friends(Account me, long userId)
    {
        if (!Accounts.TryGetValue(userId, out var u)) return [];
        var list = u.Friends.Select(f => Info(Accounts[f], FriendUpdateType.FriendRequestAccepted)).ToList();
        if (u == me)
            list.AddRange(Accounts.Values.Where(a => a.Sent.Contains(me.Id)).Concat(me.Sent.Select(f => Accounts[f])).Select(a => Info(me, a)));
        return list;
    }

    public List<FriendInfo> Search(Account me, string query) =>
        Accounts.Values.Where(a => !a.Deleted && a.Name.Contains(query, StringComparison.OrdinalIgnoreCase)).Select(a => Info(me, a)).ToList();

    FinishedGameAchievements Achievements(Finished f, Account u) => new()
    {
        TemporaryGameId = f.G.Id, PermanentId = f.Id,
        MatchOutcome = f.Draw ? MatchOutcome.Draw : f.First == u ? MatchOutcome.Win : MatchOutcome.Defeat,
        RatingDifference = f.Diff, GameResultString = f.Board,
        WinnerOrFirstPlayerLabel = f.FirstLabel, LoserOrSecondPlayerLabel = f.SecondLabel,
        WinnerOrFirstPlayerId = f.First.Id, LoserOrSecondPlayerId = f.Second.Id, DateCreated = f.G.Created,
        OpponentPhotoFileName = (f.First == u ? f.Second : f.First).Photo, IsAbandoned = f.Abandoned, GameType = f.G.Type
    };

    /// <summary>Newest first; lastIdExcluding 0 starts from the newest.</summary>
    public List<FinishedGameAchievements> History(long userId, int howMany, long lastIdExcluding, MatchOutcome filter) =>
        finished.Where(f => (f.First.Id == userId || f.Second.Id == userId) && (lastIdExcluding == 0 || f.Id < lastIdExcluding)).Reverse()
            .Select(f => Achievements(f, f.First.Id == userId ? f.First : f.Second))
            .Where(a => filter == MatchOutcome.None || a.MatchOutcome == filter).Take(howMany).ToList();

    OnlineStatsHubResponse StatsNow() => new()
    {
        OnlineCount = Accounts.Values.Count(a => a.Connections > 0).ToString(),
        SearchingGameCount = searching.Count.ToString(),
        PlayingNow = games.Values.SelectMany(g => new[] { g.P1, g.P2 }).Distinct().Count().ToString()
    };

    public Task OnlineStats(Account me) => To(me).SendAsync("OnlineStats", StatsNow());

    /// <summary>Sends the counts to everyone when they changed; false when they did not.</summary>
    async Task<bool> Stats()
    {
        var now = StatsNow();
        string key = $"{now.OnlineCount} {now.SearchingGameCount} {now.PlayingNow}";
        if (key == lastStats) return false;
        lastStats = key;
        await hub.Clients.All.SendAsync("OnlineStats", now);
        return true;
    }

    public async Task Connected(Account me, int change)
    {
        me.Connections += change;
        Console.WriteLine($"{(change > 0 ? "connect" : "leave")}: {me.Name} #{me.Id}");
        if (me.Connections == (change > 0 ? 1 : 0))
        {
            if (change < 0)
            {
                me.LastSeen = DateTimeOffset.UtcNow;
                searching.RemoveAll(x => x.A == me);
            }
            foreach (var f in me.Friends)
                await To(Accounts[f]).SendAsync("FriendUpdate", Info(me, change > 0 ? FriendUpdateType.CameOnline : FriendUpdateType.CameOffline));
        }
        if (!await Stats() && change > 0) await OnlineStats(me);
    }

    public async Task SearchAGame(Account me, GameRules rules)
    {
        if (searching.RemoveAll(x => x.A == me) > 0)
            await To(me).SendAsync("SearchAGame", new SearchGameHubResponse { IsSearching = false });
        else if (searching.FirstOrDefault(x => x.Rules.GameType == null || rules.GameType == null || x.Rules.GameType == rules.GameType) is { A: not null } other)
        {
            searching.Remove(other);
            var g = await Start(other.A, me, other.Rules.GameType ?? rules.GameType ?? GameType.ThreeXThree);
            await Both(g).SendAsync("SearchAGame", new SearchGameHubResponse { IsSearching = false });
        }
        else
        {
            searching.Add((me, rules));
            await To(me).SendAsync("SearchAGame", new SearchGameHubResponse { IsSearching = true });
        }
        await Stats();
    }

    /// <summary>3x3 needs 3 in a row, 5x5 needs 4, 10x10 and 15x15 need 5. The first player has X and moves first.</summary>
    async Task<Game> Start(Account p1, Account p2, GameType type)
    {
        int size = type switch { GameType.ThreeXThree => 3, GameType.FiveXFive => 5, GameType.TenXTen => 10, _ => 15 };
        var g = new Game
        {
            Type = type, Size = size, InARow = Math.Min(size, size == 5 ? 4 : 5), P1 = p1, P2 = p2, Turn = p1.Id,
            Board = new Stone?[size, size], XStone = p1.XStone, OStone = p2.OStone
        };
        games[g.Id] = g;
        Console.WriteLine($"game start: {g.Id} {type.ConvertToString()} {p1.Name} vs {p2.Name}");
        await ActiveGames(p1);
        await ActiveGames(p2);
        TimeTurn(g);
        await Stats();
        return g;
    }

    public Task ActiveGames(Account me) => To(me).SendAsync("ActiveGames", games.Values.Where(g => g.P1 == me || g.P2 == me).Select(g => new GameInfo
    {
        GameId = g.Id, Rows = g.Size, Cols = g.Size, InARow = g.InARow, IsActive = true,
        FirstPlayerLabel = g.P1.Name, SecondPlayerLabel = g.P2.Name, FirstPlayerPhotoFileName = g.P1.Photo, SecondPlayerPhotoFileName = g.P2.Photo,
        FirstPlayerId = g.P1.Id, SecondPlayerId = g.P2.Id, TurnPlayerId = g.Turn, Moves = g.Moves.ToList(), DateCreated = g.Created,
        XStone = g.XStone, OStone = g.OStone
    }).ToList());

    /// <summary>The player to move loses, as abandoned, unless a move is made in time.</summary>
    void TimeTurn(Game g)
    {
        int moves = g.Moves.Count;
        _ = Task.Run(async () =>
        {
            await Task.Delay(TimeSpan.FromSeconds(turnSeconds));
            await Run(async () =>
            {
                if (!games.ContainsKey(g.Id) || g.Moves.Count != moves) return;
                var (loser, winner) = g.Turn == g.P1.Id ? (g.P1, g.P2) : (g.P2, g.P1);
                await Finish(g, winner, loser, [], true);
            });
        });
    }

    public async Task MakeMove(Account me, string gameId, Coordinate c)
    {
        Task NotMade(MoveNotMadeReason reason) => To(me).SendAsync("MoveNotMade", gameId, reason);
        if (gameId == null || !games.TryGetValue(gameId, out var g) || g.P1 != me && g.P2 != me) { await NotMade(MoveNotMadeReason.GameDoesntExist); return; }
        if (g.Turn != me.Id) { await NotMade(MoveNotMadeReason.NotYourTurn); return; }
        if (c.Row >= g.Size || c.Col >= g.Size || g.Board[c.Row, c.Col] != null) { await NotMade(MoveNotMadeReason.CantMoveHere); return; }
        var move = new MoveInfo { MoveNumber = g.Moves.Count + 1, Coordinate = c, Stone = me == g.P1 ? Stone.X : Stone.O, DateCreated = DateTimeOffset.UtcNow };
        g.Board[c.Row, c.Col] = move.Stone;
        g.Moves.Add(move);
        var other = me == g.P1 ? g.P2 : g.P1;
        g.Turn = other.Id;
        await Both(g).SendAsync("MoveMade", g.Id, move);
        if (WinLine(g, c.Row, c.Col) is { } line) await Finish(g, me, other, line, false);
        else if (g.Moves.Count == g.Size * g.Size) await Finish(g, null, null, [], false);
        else TimeTurn(g);
    }

    static List<Coordinate> WinLine(Game g, int row, int col)
    {
        foreach (var (dr, dc) in new[] { (0, 1), (1, 0), (1, 1), (1, -1) })
        {
            var line = new List<Coordinate> { new((byte)row, (byte)col) };
            foreach (var sign in new[] { 1, -1 })
                for (int r = row + sign * dr, c = col + sign * dc; r >= 0 && c >= 0 && r < g.Size && c < g.Size && g.Board[r, c] == g.Board[row, col]; r += sign * dr, c += sign * dc)
                    line.Add(new((byte)r, (byte)c));
            if (line.Count >= g.InARow) return line;
        }
        return null;
    }

    /// <summary>No winner means a draw. The winner gains and the loser loses an Elo share of 32 points.</summary>
    async Task Finish(Game g, Account winner, Account loser, List<Coordinate> line, bool abandoned)
    {
        games.Remove(g.Id);
        bool draw = winner == null;
        var (first, second) = draw ? (g.P1, g.P2) : (winner, loser);
        int diff = draw ? 0 : (int)Math.Round(32 / (1 + Math.Pow(10, (winner.Rating - loser.Rating) / 400.0)));
        string board = string.Join("\n", Enumerable.Range(0, g.Size).Select(r => string.Concat(Enumerable.Range(0, g.Size)
            .Select(c => g.Board[r, c] switch { Stone.X => g.XStone, Stone.O => g.OStone, _ => "⬜" }))));
        g.P1.Played[(int)g.Type]++;
        g.P2.Played[(int)g.Type]++;
        if (draw) { g.P1.Draws++; g.P2.Draws++; }
        else
        {
            winner.Wins++;
            loser.Defeats++;
            winner.Rating += diff;
            loser.Rating -= diff;
            if (winner == g.P1) winner.WinsX++; else winner.WinsO++;
        }
        var f = new Finished(finished.Count + 1, g, first, second, first.Name, second.Name, draw, diff, abandoned, board);
        finished.Add(f);
        Console.WriteLine($"game end: {g.Id} " + (draw ? "draw" : $"{winner.Name} won{(abandoned ? ", abandoned" : "")}"));
        await Both(g).SendAsync("GameFinished", new GameResult
        {
            GameId = g.Id, MatchResult = draw ? MatchResult.Draw : MatchResult.Win, GameBoardResult = board, WinLine = line,
            WinnerId = winner?.Id ?? 0, LoserId = loser?.Id ?? 0
        });
        await To(g.P1).SendAsync("FinishedGameResults", Achievements(f, g.P1));
        await To(g.P2).SendAsync("FinishedGameResults", Achievements(f, g.P2));
        await Stats();
    }

    public Task AccountInfo(Account me, long id)
    {
        if (!Accounts.TryGetValue(id, out var a)) return Task.CompletedTask;
        int total = a.Wins + a.Defeats + a.Draws;
        return To(me).SendAsync("AccountInfo", new AccountInfo
        {
            UserId = a.Id, Name = a.Name, PhotoUri = a.Photo, Bio = a.Bio,
            FriendsCount = a.Friends.Count, FriendsOnlineCount = a.Friends.Count(f => Accounts[f].Connections > 0),
            WinsCount = a.Wins, DefeatsCount = a.Defeats, DrawnsCount = a.Draws, WinsWithX = a.WinsX, WinsWithO = a.WinsO,
            PlayedThreeXThree = a.Played[(int)GameType.ThreeXThree], PlayedFiveXFive = a.Played[(int)GameType.FiveXFive],
            PlayedTenXTen = a.Played[(int)GameType.TenXTen], PlayedFifteenXFifteen = a.Played[(int)GameType.FifteenXFifteen],
            WinRate = total == 0 ? "0%" : $"{a.Wins * 100 / total}%", TotalGamesPlayed = total,
            FriendsStatus = Status(me, a), Rating = a.Rating, IsOnline = a.Connections > 0, LastSeen = a.LastSeen
        });
    }

    public async Task UpdateNameAndBio(Account me, string name, string bio)
    {
        me.Name = name;
        me.Bio = bio;
        foreach (var f in me.Friends) await To(Accounts[f]).SendAsync("FriendUpdate", Info(me, FriendUpdateType.FriendRequestAccepted));
        await AccountInfo(me, me.Id);
    }

    async Task FriendUpdate(Account me, Account a, SnackNotificationType? snack = null)
    {
        await To(me).SendAsync("FriendUpdate", Info(me, a));
        await To(a).SendAsync("FriendUpdate", Info(a, me));
        if (snack != null) await To(a).SendAsync("SendSnackBar", new SnackBarInfo { Type = snack.Value, AdditionalInfo = me.Name });
    }

    /// <summary>Accepts the other's request, or else sends one.</summary>
    public async Task AddAsFriend(Account me, long id)
    {
        if (!Accounts.TryGetValue(id, out var a) || a == me || me.Friends.Contains(id)) return;
        if (a.Sent.Remove(me.Id))
        {
            me.Friends.Add(id);
            a.Friends.Add(me.Id);
            await FriendUpdate(me, a, SnackNotificationType.FriendRequestAccepted);
        }
        else if (me.Sent.Add(id)) await FriendUpdate(me, a, SnackNotificationType.FriendRequestReceived);
    }

    /// <summary>Removes a friend or a request either way.</summary>
    public async Task RemoveFriend(Account me, long id)
    {
        if (!Accounts.TryGetValue(id, out var a)) return;
        me.Friends.Remove(id);
        a.Friends.Remove(me.Id);
        me.Sent.Remove(id);
        a.Sent.Remove(me.Id);
        await To(me).SendAsync("FriendUpdate", Info(a, FriendUpdateType.Removed));
        await To(a).SendAsync("FriendUpdate", Info(me, FriendUpdateType.Removed));
    }

    public async Task InviteFriendToPlay(Account me, GameRules rules, long friendId)
    {
        if (!Accounts.TryGetValue(friendId, out var friend)) return;
        var invite = new Invite(Guid.NewGuid().ToString("N"), me, friend, rules);
        invites[invite.Id] = invite;
        await To(friend).SendAsync("IncomingCallToPlay", new IncomingCallToPlayRequest { RequestId = invite.Id, Rules = rules, Name = me.Name, PhotoFileName = me.Photo });
        await To(me).SendAsync("OutcomingCallToPlayStatusChanged", CallFriendStatus.OutcomingCallRecieved);
        _ = Task.Run(async () =>
        {
            await Task.Delay(TimeSpan.FromSeconds(inviteSeconds));
            await Run(() => Expire(invite));
        });
    }

    Task Expire(Invite i) => invites.Remove(i.Id)
        ? To(i.To).SendAsync("FriendRequestToPlayExpired", new ResponseInviteToPlayRequest { RequestId = i.Id, InviteResponse = CallFriendStatus.NoAnswer })
        : Task.CompletedTask;

    public async Task ResponseInviteToPlayRequest(Account me, ResponseInviteToPlayRequest response)
    {
        if (response.RequestId == null || !invites.TryGetValue(response.RequestId, out var i) || i.To != me) return;
        invites.Remove(i.Id);
        if (response.InviteResponse == CallFriendStatus.Accepted) await Start(i.From, me, i.Rules?.GameType ?? GameType.ThreeXThree);
        await To(i.From).SendAsync("OutcomingCallToPlayStatusChanged", response.InviteResponse switch
        {
            CallFriendStatus.Accepted => CallFriendStatus.Accepted,
            CallFriendStatus.Ignored => CallFriendStatus.Busy,
            _ => CallFriendStatus.Declined
        });
    }

    public async Task DeclineOutcomingPlayRequests(Account me)
    {
        foreach (var i in invites.Values.Where(i => i.From == me).ToList()) await Expire(i);
    }

    /// <summary>Ten a board at most; the month board sums the rating won and lost in this month's games.</summary>
    public Task GetTopPlayers(Account me)
    {
        var all = Accounts.Values.Where(a => !a.Deleted).ToList();
        var now = DateTimeOffset.UtcNow;
        int Month(Account a) => finished.Where(f => f.G.Created.Year == now.Year && f.G.Created.Month == now.Month)
            .Sum(f => f.First == a ? f.Diff : f.Second == a ? -f.Diff : 0);
        return To(me).SendAsync("GetTopPlayers", new PlayersTopDto
        {
            PlayersTopByMonthRating = all.Select(a => new PlayersTopByMonthRating { Name = a.Name, UserId = a.Id, PhotoFileName = a.Photo, OlympRating = Month(a) })
                .OrderByDescending(p => p.OlympRating).Take(10).ToList(),
            PlayersTopByTotalWins = all.OrderByDescending(a => a.Wins).Take(10)
                .Select(a => new PlayersTopByTotalWins { Name = a.Name, UserId = a.Id, PhotoFileName = a.Photo, TotalWins = a.Wins }).ToList(),
            PlayersTopByTotalRating = all.OrderByDescending(a => a.Rating).Take(10)
                .Select(a => new PlayersTopByTotalRating { Name = a.Name, UserId = a.Id, PhotoFileName = a.Photo, TotalRating = a.Rating }).ToList(),
            LastTimeUpdated = now
        });
    }

    /// <summary>An empty side keeps its stone.</summary>
    public Task PlayerStoneChanged(Account me, PlayerStoneDto d)
    {
        if (!string.IsNullOrEmpty(d?.XStoneEmojiString)) me.XStone = d.XStoneEmojiString;
        if (!string.IsNullOrEmpty(d?.OStoneEmojiString)) me.OStone = d.OStoneEmojiString;
        return To(me).SendAsync("PlayerStoneChanged", new PlayerStoneDto { XStoneEmojiString = me.XStone, OStoneEmojiString = me.OStone });
    }

    public Task RequestAccountDeletion(Account me)
    {
        me.Deleted = true;
        Console.WriteLine($"account deleted: {me.Name} #{me.Id}");
        return To(me).SendAsync("LogOut");
    }
}

public class GameHub(Store s) : Hub
{
    Account Me => s.Accounts[long.Parse(Context.UserIdentifier!)];

    public override Task OnConnectedAsync() => s.Run(() => s.Connected(Me, 1));
    public override Task OnDisconnectedAsync(Exception e) => s.Run(() => s.Connected(Me, -1));
    public Task SearchAGame(GameRules rules) => s.Run(() => s.SearchAGame(Me, rules));
    public Task OnlineStats() => s.Run(() => s.OnlineStats(Me));
    public Task ActiveGames() => s.Run(() => s.ActiveGames(Me));
    public Task MakeMove(string gameId, Coordinate coordinate) => s.Run(() => s.MakeMove(Me, gameId, coordinate));
    public Task AccountInfo(long id) => s.Run(() => s.AccountInfo(Me, id));
    public Task UpdateNameAndBio(string name, string bio) => s.Run(() => s.UpdateNameAndBio(Me, name, bio));
    public Task AddAsFriend(long addAsFriendUserId) => s.Run(() => s.AddAsFriend(Me, addAsFriendUserId));
    public Task RemoveFriend(long declineAsFriendUserId) => s.Run(() => s.RemoveFriend(Me, declineAsFriendUserId));
    public Task InviteFriendToPlay(GameRules rules, long friendUserId) => s.Run(() => s.InviteFriendToPlay(Me, rules, friendUserId));
    public Task ResponseInviteToPlayRequest(ResponseInviteToPlayRequest response) => s.Run(() => s.ResponseInviteToPlayRequest(Me, response));
    public Task DeclineOutcomingPlayRequests() => s.Run(() => s.DeclineOutcomingPlayRequests(Me));
    public Task SendReaction(ReactionDto dto) => Clients.User(dto.ToOpponentId.ToString()).SendAsync("SendReaction", dto);
    public Task GetTopPlayers() => s.Run(() => s.GetTopPlayers(Me));
    public Task RequestPlayerStones() => s.Run(() => s.PlayerStoneChanged(Me, null));
    public Task PlayerStoneChanged(PlayerStoneDto dto) => s.Run(() => s.PlayerStoneChanged(Me, dto));
    public Task RequestAccountDeletion() => s.Run(() => s.RequestAccountDeletion(Me));

    public Task ReportAProblem(ReportProblemDto dto)
    {
        Console.WriteLine($"report from #{Context.UserIdentifier} about #{dto.ReportedUserId}: {dto.Problem}");
        return Task.CompletedTask;
    }
}
