/*
 * Backs an account profile screen: it asks the game hub for one user's account info, copies each
 * reply into bindable properties and builds three pie charts from the game statistics.
 * StartUpdating (or SetUserIdAndStartUpdating) attaches HubServer_AccountInfoReceived to the hub's
 * AccountInfoReceived event and then calls Update every five seconds. Each reply for the current
 * UserId refreshes the profile fields, the relationship buttons and the online text, and it
 * rebuilds the chart series when the game count changes. Release detaches the handler and ends the
 * loop. SetPieChartsToUpdate hands over the view's charts so the delayed redraw can reach them,
 * and while Editing is true, replies are ignored.
 */
using Contracts;
using Contracts.Enums;
using Contracts.Extensions;
using DataTransferObjects;
using DataTransferObjects.HubResponses;
using LiveChartsCore;
using LiveChartsCore.Drawing;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Maui;
using LiveChartsCore.SkiaSharpView.Painting;
using RadialGradientPaint = LiveChartsCore.SkiaSharpView.Painting.RadialGradientPaint;
using LiveChartsCore.SkiaSharpView.VisualElements;
using SkiaSharp;
using XOApp.Resources.Strings;

namespace XOApp.ViewModels;
/// <summary>
/// Holds both the displayed profile state and the polling lifecycle, so one instance should be
/// started and released in pairs by its page.
/// </summary>
public class AccountViewModel : BaseViewModel
{
    /// <summary>
    /// Set by Release and read by the StartUpdating loop; once true, the loop stops after its
    /// current delay.
    /// </summary>
    private bool _released;
    /// <summary>
    /// Public flag that makes a second StartUpdating call return at once while a loop is running;
    /// Release clears it so updating can start again.
    /// </summary>
    public bool IsUpdating;
    /// <summary>
    /// A single-slot semaphore that serializes SubscribeUpdates and UnsubscribeUpdates, so the hub
    /// handler is never attached twice through overlapping calls.
    /// </summary>
    private SemaphoreSlim ss = new(1, 1);
    /// <summary>
    /// Guarded by ss; true exactly while HubServer_AccountInfoReceived is attached to the hub
    /// event.
    /// </summary>
    private bool isSubscribedUpdates = false;
    private long? _userId;
    public long? UserId
    {
        // UserIdString is computed from UserId, so its change is raised by hand here, or bindings
        // to it would keep the old text.
        get => _userId; set
        {
            SetProperty(ref _userId, value);
            OnPropertyChanged(nameof(UserIdString));
        }
    }

    /// <summary>
    /// Leaves UserId null, in which case Update asks the hub for Client.Id instead.
    /// </summary>
    public AccountViewModel() { }
    public AccountViewModel(long userId) => SetUserId(userId);

    #region Charts
    public ISeries[] _winRateSeries;
    public ISeries[] WinRateSeries
    {
        get => _winRateSeries;
        set => SetProperty(ref _winRateSeries, value);
    }
    private ISeries[] _xoSeries;
    public ISeries[] XOSeries
    {
        get => _xoSeries;
        set => SetProperty(ref _xoSeries, value);
    }
    private ISeries[] _byGameTypeSeries;
    public ISeries[] ByGameTypeSeries
    {
        get => _byGameTypeSeries;
        set => SetProperty(ref _byGameTypeSeries, value);
    }

    /// <summary>
    /// Views set by SetPieChartsToUpdate; until then they stay null and UpdateCharts redraws
    /// nothing.
    /// </summary>
    private PieChart _winRateChart, _xoChart, _gameTypeChart;

    public void SetPieChartsToUpdate(PieChart winRateChart, PieChart xoChart, PieChart gameTypeChart)
    {
        _winRateChart = winRateChart;
        _xoChart = xoChart;
        _gameTypeChart = gameTypeChart;
    }
    /// <summary>
    /// Fire-and-forget redraw: after a one-second wait it forces each stored chart to update on the
    /// UI thread, since the charts are touched from the main thread only.
    /// </summary>
    private async void UpdateCharts()
    {
        await Task.Delay(1000);
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            _winRateChart?.CoreChart.Update();
            _xoChart?.CoreChart.Update();
            _gameTypeChart?.CoreChart.Update();
        });
    }

    /// <summary>
    /// Builds one slice per board size, each holding a single count, then titles the chart with the
    /// most played board. The five-by-five slice sets no Pushout, so it keeps the default offset.
    /// </summary>
    public void SetGameTypeSeries(int threeXThree, int fiveXFive, int tenXTen, int fifteenXFifteen)
    {
        ByGameTypeSeries = new ISeries[4]
            {
                new PieSeries<int>
            {
                Values = new int[] { threeXThree },
                Stroke = null,
                Fill = new RadialGradientPaint(new SKColor(0, 71, 171), new SKColor(0, 71, 171)),
                Pushout = 1,
                Name = GameType.ThreeXThree.ConvertToString()
                },

                new PieSeries<int>
            {
                Values = new int[] { fiveXFive },
                Stroke = null,
                Fill = new RadialGradientPaint(new SKColor(230, 230, 250), new SKColor(230, 230, 250)),
                Name = GameType.FiveXFive.ConvertToString()
                },
            new PieSeries<int>
            {
                Values = new int[] { tenXTen },
                Stroke = null,
                Fill = new RadialGradientPaint(new SKColor(128, 128, 0), new SKColor(128, 128, 0)),
                Pushout = 1
                ,
                Name = GameType.TenXTen.ConvertToString()
                },

            new PieSeries<int>
            {
                Values = new int[] { fifteenXFifteen },
                Stroke = null,
                Fill = new RadialGradientPaint(new SKColor(152, 251, 152), new SKColor(152, 251, 152)),
                Pushout = 1,
                Name = GameType.FifteenXFifteen.ConvertToString()
            }
        };
        // Empty when every count is zero, which leaves the title as the label followed only by a
        // space.
        string field = GetFavouriteField(threeXThree, fiveXFive, tenXTen, fifteenXFifteen);
        SetByGameTypeTitle(field);
    }

    /// <summary>
    /// Returns the name of the board with the highest count, or an empty string when all four
    /// counts are zero. Ties go to the first board in the order 3x3, 5x5, 10x10, 15x15; for
    /// example, (4, 7, 7, 1) has a max of 7, which matches fiveXFive first, so FiveXFive is
    /// returned.
    /// </summary>
    private string GetFavouriteField(int threeXThree, int fiveXFive, int tenXTen, int fifteenXFifteen)
    {
        List<int> items = new() { threeXThree, fiveXFive, tenXTen, fifteenXFifteen };
        if (items.All(i => i == 0))
            return string.Empty;

        int max = items.Max();
        if (max == threeXThree)
            return GameType.ThreeXThree.ConvertToString();
        else if (max == fiveXFive)
            return GameType.FiveXFive.ConvertToString();
        else if (max == tenXTen)
            return GameType.TenXTen.ConvertToString();
        else if (max == fifteenXFifteen)
            return GameType.FifteenXFifteen.ConvertToString();

        return string.Empty;
    }

    /// <summary>
    /// Two slices, wins as X and wins as O, each from a single count, followed by a fixed localized
    /// title.
    /// </summary>
    public void SetXOSeries(int winsWithX, int winsWithO)
    {
        XOSeries = new ISeries[2]
        {
                new PieSeries<int>
            {
                Values = new int[] { winsWithX },
                Stroke = null,
                Fill = new RadialGradientPaint(new SKColor(238, 75, 43), new SKColor(238, 75, 43)),
                Pushout = 1,
                Name = AppResources.WinsWithX
                },

                new PieSeries<int>
            {
                Values = new int[] { winsWithO },
                Stroke = null,
                Fill = new RadialGradientPaint(new SKColor(255, 234, 0), new SKColor(255, 234, 0)),
                Pushout = 1,
                Name = AppResources.WinsWithO
            }
        };
        SetXOTitle();
    }

    private void SetXOTitle()
    {
        XOTitle = new LabelVisual
        {
            Text = AppResources.XOTitle,
            TextSize = 20,
            Padding = new LiveChartsCore.Drawing.Padding(15),
            Paint = new SolidColorPaint(SKColors.White),
        };
    }
    /// <summary>
    /// Three slices for wins, defeats and ties; winrate is already formatted text and is only
    /// appended to the title, never computed here.
    /// </summary>
    public void SetWinRateDiagram(int wins, int defeats, int ties, string winrate)
    {
        WinRateSeries = new ISeries[3]
        {
                new PieSeries<int>
            {
                Values = new int[] { wins },
                Stroke = null,
                Fill = new RadialGradientPaint(new SKColor(76, 187, 23), new SKColor(76, 187, 23)),
                Pushout = 1,
                Name = AppResources.Wins,
                },
            new PieSeries<int>
            {
                Values = new int[] { defeats },
                Stroke = null,
                Fill = new RadialGradientPaint(new SKColor(248, 131, 121), new SKColor(248, 131, 121)),
                Pushout = 1,
                Name = AppResources.Defeats
            },
            new PieSeries<int>
            {
                Values = new int[] { ties },
                Stroke = null,
                Fill = new RadialGradientPaint(new SKColor(72, 72, 72), new SKColor(72, 72, 72)),
                Pushout = 1,
                Name = AppResources.Ties,
            },
        };
        SetWinRateTitle(winrate);
    }

    private void SetWinRateTitle(string winrate)
    {
        // The title becomes the localized Winrate label, a space, then the given winrate string.
        WinRateTitle = new LabelVisual
        {
            Text = AppResources.Winrate + " " + winrate,
            TextSize = 20,
            HorizontalAlignment = Align.Middle,
            Padding = new LiveChartsCore.Drawing.Padding(15),
            Paint = new SolidColorPaint(SKColors.White),
        };
    }

    private void SetByGameTypeTitle(string favGameType)
    {
        ByGameTypeTitle = new LabelVisual
        {
            Text = AppResources.FavBoard + " " + favGameType,
            TextSize = 20,
            HorizontalAlignment = Align.Middle,
            Padding = new LiveChartsCore.Drawing.Padding(15),
            Paint = new SolidColorPaint(SKColors.White),
        };
    }
    #endregion
    /// <summary>
    /// Not assigned in this class, so it stays null unless the view or other code sets it.
    /// </summary>
    public SolidColorPaint LegendTextPaint { get; set; }

    private LabelVisual _winRateTitle;

    public LabelVisual WinRateTitle { get => _winRateTitle; set => SetProperty(ref _winRateTitle, value); }

    private LabelVisual _byGameTypeTitle;

    public LabelVisual ByGameTypeTitle { get => _byGameTypeTitle; set => SetProperty(ref _byGameTypeTitle, value); }

    private bool _isChartsVisible;

    public bool IsChartsVisible { get => _isChartsVisible; set => SetProperty(ref _isChartsVisible, value); }

    private LabelVisual _xoTitle;

    public LabelVisual XOTitle { get => _xoTitle; set => SetProperty(ref _xoTitle, value); }

    private string _lastSeenString;

    public string LastSeenString { get => _lastSeenString; set => SetProperty(ref _lastSeenString, value); }

    private string _title;

    public string Title { get => _title; set => SetProperty(ref _title, value); }

    private bool _isMessagingAvailable;

    public bool IsMessagingAvailable { get => _isMessagingAvailable; set => SetProperty(ref _isMessagingAvailable, value); }

    private bool _isOnline;

    public bool IsOnline { get => _isOnline; set => SetProperty(ref _isOnline, value); }

    private bool _isLoading;

    public bool IsLoading { get => _isLoading; set => SetProperty(ref _isLoading, value); }

    private bool _isMe;
    public bool IsMe
    {
        get => _isMe; set
        {
            SetProperty(ref _isMe, value);
            OnPropertyChanged(nameof(CommunityActionsAvailable));
        }
    }
    /// <summary>
    /// Follows IsMe: friend and messaging actions only apply to another user's profile, and the
    /// IsMe setter raises this change.
    /// </summary>
    public bool CommunityActionsAvailable => !IsMe;

    public string _userIdString;
    /// <summary>
    /// Formats the id for display, for example 42 gives "#42"; a null UserId gives an empty string.
    /// </summary>
    public string UserIdString
    {
        get
        {
            if (UserId.HasValue)
                return "#" + UserId;
            return "";
        }
    }

    private bool _isAnimationEnabled;
    public bool IsAnimationEnabled
    {
        get => _isAnimationEnabled;
        set => SetProperty(ref _isAnimationEnabled, value);
    }
    private bool _addAsFriendButtonEnabled;
    public bool AddAsFriendButtonEnabled
    {
        get => _addAsFriendButtonEnabled;
        set => SetProperty(ref _addAsFriendButtonEnabled, value);
    }
    private bool _isDeclineFrindRequestButtonVisible;
    public bool IsDeclineFrindRequestButtonVisible
    {
        get => _isDeclineFrindRequestButtonVisible;
        set => SetProperty(ref _isDeclineFrindRequestButtonVisible, value);
    }
    private FriendsStatus _friendsStatus;
    public FriendsStatus FriendsStatus
    {
        get => _friendsStatus;
        set => SetProperty(ref _friendsStatus, value);
    }
    private string _addAsFriendButtonText;
    public string AddAsFriendButtonText
    {
        get => _addAsFriendButtonText;
        set => SetProperty(ref _addAsFriendButtonText, value);
    }
    /// <summary>
    /// Runs for every AccountInfoReceived raised by the hub, which can carry other users' info, so
    /// only replies whose UserId matches are applied. While Editing is true, the whole reply is
    /// dropped so typed changes are not overwritten.
    /// </summary>
    private void HubServer_AccountInfoReceived(AccountInfo info)
    {
        if (Editing)
            return;
        if (info.UserId == UserId)
        {
            // Compares with the stored count before it is overwritten at the end of this block.
            // For example, with 10 stored, a reply with 10 skips the rebuild and a reply with 11
            // rebuilds all three charts; a player with zero games never shows charts.
            if (info.TotalGamesPlayed > 0 && TotalGamesPlayed != info.TotalGamesPlayed)
            {
                SetWinRateDiagram(info.WinsCount, info.DefeatsCount, info.DrawnsCount, info.WinRate);
                SetXOSeries(info.WinsWithX, info.WinsWithO);
                SetGameTypeSeries(info.PlayedThreeXThree,
                                 info.PlayedFiveXFive,
                                 info.PlayedTenXTen,
                                 info.PlayedFifteenXFifteen);
                IsChartsVisible = true;
                // Not awaited; the redraw happens about a second later on the main thread.
                UpdateCharts();
            }
            UserId = info.UserId;
            // Name and the page Title always get the same value.
            Name = Title = info.Name;
            Bio = info.Bio;
            PhotoUri = App.GetPhotoUriFromFileName(info.PhotoUri);
            FriendsCount = info.FriendsCount;
            FriendsOnlineCount = info.FriendsOnlineCount;
            TotalGamesPlayed = info.TotalGamesPlayed;
            WinsCount = info.WinsCount;
            WinsWithO = info.WinsWithO;
            WinsWithX = info.WinsWithX;
            WinRate = info.WinRate;
            DefeatsCount = info.DefeatsCount;
            DrawnsCount = info.DrawnsCount;
            Rating = info.Rating;
            FriendsStatus = info.FriendsStatus;
            // Must follow the FriendsStatus assignment above, since the button state is derived
            // from it.
            ResolveRelationships();
            ResolveOnlineStatus(info.IsOnline, info.LastSeen);
            IsAnimationEnabled = true;
            IsLoading = false;
        }
        // Runs whether or not the reply matched UserId, pushing the current PhotoUri to the
        // app-wide user photo.
        if (IsMe)
        {
            App.SetUserPhotoUri(PhotoUri);
        }
    }

    /// <summary>
    /// Sets IsOnline first; the text then depends on both the incoming flag and whether a last-seen
    /// time was sent.
    /// </summary>
    private void ResolveOnlineStatus(bool isOnline, DateTimeOffset? lastSeen)
    {
        IsOnline = isOnline;
        // Picks a unit by how long the player has been offline. For example, 90 minutes shows the
        // time as HH:mm followed by "1" hours ago.
        if (!isOnline && lastSeen != null)
        {
            // Both sides are turned into local time so the shown HH:mm matches the device clock;
            // the difference itself is unaffected by the offset.
            DateTimeOffset lastSeenLocal = lastSeen.Value.ToLocalTime();
            TimeSpan offlinedFor = DateTimeOffset.UtcNow.ToLocalTime() - lastSeenLocal;
            // Bands are lower-inclusive, and each count is truncated by the int cast. For example,
            // 30 hours offline falls past one day, so the date is shown with "1" days ago, and
            // 59.9 seconds shows 59.
            if (offlinedFor < TimeSpan.FromMinutes(1))
                LastSeenString = $"{AppResources.LastSeen} {lastSeenLocal:HH:mm}\n" +
                    $"({(int)offlinedFor.TotalSeconds} {AppResources.SecondsAgo})";
            else if (offlinedFor >= TimeSpan.FromMinutes(1) && offlinedFor < TimeSpan.FromHours(1))
                LastSeenString = $"{AppResources.LastSeen} {lastSeenLocal:HH:mm}\n" +
                    $"({(int)offlinedFor.TotalMinutes} {AppResources.MinutesAgo})";
            else if (offlinedFor >= TimeSpan.FromHours(1) && offlinedFor < TimeSpan.FromDays(1))
                LastSeenString = $"{AppResources.LastSeen}  {lastSeenLocal:HH:mm}\n" +
                    $"({(int)offlinedFor.TotalHours} {AppResources.HoursAgo})";
            else
                LastSeenString = $"{AppResources.LastSeen} {lastSeenLocal:dd MMMM yyyy}\n" +
                    $"({(int)offlinedFor.TotalDays} {AppResources.DaysAgo})";
        }
        else if (IsOnline)
        {
            // Reached only when the player is online; an offline player with no last-seen time
            // falls through to the empty text below.
            LastSeenString = AppResources.Online;
        }
        else
        {
            LastSeenString = string.Empty;
        }
    }

    /// <summary>
    /// Maps the friendship state to the friend button's text and enabled state, the decline
    /// button's visibility and messaging. Nothing is changed on one's own profile, and a status
    /// outside the four listed leaves the previous values.
    /// </summary>
    private void ResolveRelationships()
    {
        if (!CommunityActionsAvailable)
            return;
        if (FriendsStatus == FriendsStatus.Friends)
        {
            AddAsFriendButtonText = AppResources.YoureFriends;
            IsDeclineFrindRequestButtonVisible = true;
            AddAsFriendButtonEnabled = false;
            IsMessagingAvailable = true;
        }
        else if (FriendsStatus == FriendsStatus.WaitingForFriendApprove)
        {
            AddAsFriendButtonText = AppResources.RequestSent;
            IsDeclineFrindRequestButtonVisible = true;
            AddAsFriendButtonEnabled = false;
            IsMessagingAvailable = false;
        }
        else if (FriendsStatus == FriendsStatus.WaitingForYourApprove)
        {
            AddAsFriendButtonText = AppResources.AcceptIncomingRequest;
            IsDeclineFrindRequestButtonVisible = true;
            // Only an incoming request keeps the button enabled while also showing decline, so the
            // user can accept or refuse.
            AddAsFriendButtonEnabled = true;
            IsMessagingAvailable = false;
        }
        else if (FriendsStatus == FriendsStatus.NotFriends)
        {
            AddAsFriendButtonText = AppResources.AddAsFriend;
            IsDeclineFrindRequestButtonVisible = false;
            AddAsFriendButtonEnabled = true;
            IsMessagingAvailable = false;
        }
    }

    /// <summary>
    /// Requires UserId to be set, since .Value throws on null; the new relationship arrives only
    /// with a later account info reply.
    /// </summary>
    public async void AddAsFriend()
    {
        await HubServer.AddAsFriend(UserId.Value);
    }
    public async void RemoveFriend()
    {
        await HubServer.RemoveFriend(UserId.Value);
    }
    /// <summary>
    /// Subscribes before the loop so the first Update's reply is handled. Each pass requests fresh
    /// info and then waits five seconds, and it keeps going until Release sets _released.
    /// </summary>
    public async void StartUpdating()
    {
        if (IsUpdating)
            return;
        await SubscribeUpdates();
        _released = false;
        IsUpdating = true;
        while (!_released)
        {
            await Update();
            await Task.Delay(TimeSpan.FromSeconds(5));
        }
    }
    /// <summary>
    /// Only sends the request; the data comes back through the AccountInfoReceived event. It polls
    /// every 50 ms until the hub reports Connected, with no time limit, then asks for UserId or,
    /// when that is null, the signed-in client's id.
    /// </summary>
    public async Task Update()
    {
        // SubscribeUpdates is idempotent, so calling Update alone also ensures that its reply is
        // handled.
        await SubscribeUpdates();
        while (HubServer.HubConnectionState != Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Connected)
        {
            await Task.Delay(50);
        }
        await HubServer.GetAccountInfo(UserId ?? Client.Id);
    }
    /// <summary>
    /// Detaches the handler first, so no reply is applied after release; the loop in StartUpdating
    /// exits at its next check.
    /// </summary>
    public async void Release()
    {
        await UnsubscribeUpdates();
        _released = true;
        IsUpdating = false;
    }
    /// <summary>
    /// IsMe is recomputed on each id change by comparing with the signed-in client, which also
    /// switches CommunityActionsAvailable.
    /// </summary>
    public void SetUserId(long userId)
    {
        UserId = userId;
        IsMe = userId == Client.Id;
    }
    public void SetUserIdAndStartUpdating(long userId)
    {
        SetUserId(userId);
        StartUpdating();
    }
    private async Task SubscribeUpdates()
    {
        // The early return inside try still goes through finally, so the semaphore is always
        // released.
        await ss.WaitAsync();
        try
        {
            if (isSubscribedUpdates)
                return;
            HubServer.AccountInfoReceived += HubServer_AccountInfoReceived;
            isSubscribedUpdates = true;
        }
        finally
        {
            ss.Release();
        }
    }

    private async Task UnsubscribeUpdates()
    {
        await ss.WaitAsync();
        try
        {
            if (!isSubscribedUpdates)
                return;
            // Mirrors SubscribeUpdates under the same semaphore; unsubscribing when not subscribed
            // does nothing.
            HubServer.AccountInfoReceived -= HubServer_AccountInfoReceived;
            isSubscribedUpdates = false;
        }
        finally
        {
            ss.Release();
        }
    }

    #region AccountInfo
    private string _photoUri;
    public string PhotoUri { get => _photoUri; set => SetProperty(ref _photoUri, value); }

    private string _bio;
    public string Bio { get => _bio; set => SetProperty(ref _bio, value); }

    private string _editButtonText;
    public string EditButtonText 
    { 
        get => _editButtonText;
        set => SetProperty(ref _editButtonText, value);
    }


    private bool _isEditAccountButtonVisible;
    public bool IsEditAccountButtonVisible
    {
        get => _isEditAccountButtonVisible;
        set => SetProperty(ref _isEditAccountButtonVisible, value);
    }

    private Style _bordersStyle;
    public Style BorderStyle
    {
        get => _bordersStyle;
        set => SetProperty(ref _bordersStyle, value);
    }

    private bool _isSettingPhoto;
    public bool IsSettingPhoto
    {
        get => _isSettingPhoto;
        set => SetProperty(ref _isSettingPhoto, value);
    }
    public int _rating;

    public int Rating
    {
        get => _rating;
        set => SetProperty(ref _rating, value);
    }

    private string _name;

    public string Name
    {
        get => _name;
        set
        {
            SetProperty(ref _name, value);
        }
    }
    private int _friendsCount;

    public int FriendsCount { get => _friendsCount; set => SetProperty(ref _friendsCount, value); }

    private int _friendsOnlineCount;

    public int FriendsOnlineCount { get => _friendsOnlineCount; set => SetProperty(ref _friendsOnlineCount, value); }
    private int _winsCount;

    public int WinsCount { get => _winsCount; set => SetProperty(ref _winsCount, value); }

    private int _defeatsCount;

    public int DefeatsCount { get => _defeatsCount; set => SetProperty(ref _defeatsCount, value); }

    private int _drawnsCount;

    public int DrawnsCount { get => _drawnsCount; set => SetProperty(ref _drawnsCount, value); }

    private int _winsWithX;

    public int WinsWithX { get => _winsWithX; set => SetProperty(ref _winsWithX, value); }

    private int _winsWithO;

    public int WinsWithO { get => _winsWithO; set => SetProperty(ref _winsWithO, value); }

    private string _winRate;

    public string WinRate { get => _winRate; set => SetProperty(ref _winRate, value); }

    private int _totalGamesPlayed;

    public int TotalGamesPlayed { get => _totalGamesPlayed; set => SetProperty(ref _totalGamesPlayed, value); }

    private bool _isFriend;
    public bool IsFriend { get => _isFriend; set => SetProperty(ref _isFriend, value); }

    private string _aboutBio;
    public string AboutBio { get => _aboutBio; set => SetProperty(ref _aboutBio, value); }

    private string _aboutName;
    public string AboutName { get => _aboutName; set => SetProperty(ref _aboutName, value); }

    /// <summary>
    /// Switching edit mode swaps the button text, the border style and the helper texts, and while
    /// it is true, incoming account info is ignored.
    /// </summary>
    private bool _editing;
    public bool Editing
    {
        get => _editing; set
        {
            SetProperty(ref _editing, value);
            if (_editing)
            {
                EditButtonText = AppResources.Save;
                // Looks up the merged resource dictionary whose source path contains Styles.xaml;
                // First throws if none is loaded, and a missing key or a value that is not a Style
                // gives null.
                BorderStyle = Microsoft.Maui.Controls.Application.Current.Resources.MergedDictionaries
                        .First(d => d.Source.OriginalString.Contains("Styles.xaml"))["TransparentFrame"] as Style;
                AboutName = AppResources.AboutNameAndPhoto;
                AboutBio = AppResources.AboutBio;
            }
            else
            {
                EditButtonText = AppResources.Edit;
                BorderStyle = Microsoft.Maui.Controls.Application.Current.Resources.MergedDictionaries
                        .First(d => d.Source.OriginalString.Contains("Styles.xaml"))["TransparentFrameTransparent"] as Style;
                AboutName = string.Empty;
                AboutBio = string.Empty;
            }
        }
    }
    #endregion
}
