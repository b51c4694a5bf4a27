/*
 * Keeps two pieces of hub-pushed state for binding: a block of online statistics, and the emoji
 * strings for the X and O stones. Each is updated by its own hub event, subscribed in the
 * constructor.
 */
using DataTransferObjects.HubResponses;
using System.Net.Http;
using System.Net.Http.Json;
using XOApp.Resources.Strings;

namespace XOApp.ViewModels;

public class OnlineViewModel : BaseViewModel
{
    private string _onlineStats;
    private string _xStone;
    private string _oStone;

    public string OnlineStats
    {
        get { return _onlineStats; }
        set { SetProperty(ref _onlineStats, value); }
    }

    public string XStone
    {
        get { return _xStone; }
        set { SetProperty(ref _xStone, value); }
    }

    public string OStone
    {
        get { return _oStone; }
        set { SetProperty(ref _oStone, value); }
    }

    public OnlineViewModel()
    {
        HubServer.OnlineStatsUpdate += HubServer_OnlineStatsUpdate;
        HubServer.PlayerStoneChanged += HubServer_PlayerStoneChanged;
    }

    private void HubServer_PlayerStoneChanged(PlayerStoneDto playerStoneDto)
    {
        XStone = playerStoneDto.XStoneEmojiString;
        OStone = playerStoneDto.OStoneEmojiString;
    }

    private void HubServer_OnlineStatsUpdate(OnlineStatsHubResponse obj)
    {
        
        // For example, counts of 120 online, 4 searching and 30 playing give the online label and
        // 120, a line break, then the searching label and 4, a bar, and the playing label and 30.
        OnlineStats = $"{AppResources.OnlinePlayers} {obj.OnlineCount}\n{AppResources.SearchingPlayers} {obj.SearchingGameCount} | " +
                      $"{AppResources.Playing} {obj.PlayingNow}";
    }
}
