/*
 * Represents one friend or pending friend request for binding, with identity, photo, presence and
 * request direction, plus commands that pass a user id to the hub to accept or decline. The
 * presence setters also raise change notices for the text properties built from them, so bound
 * labels refresh when IsOnline or LastSeen changes.
 */
using Contracts.Enums;
using Microsoft.Maui.Controls;
using System;
using XOApp.Resources.Strings;

namespace XOApp.ViewModels;

public class FriendViewModel : BaseViewModel
{
    public Command<long> AcceptCommand { get; set; }
    public Command<long> DeclineCommand { get; set; }

    public FriendViewModel()
    {
        // Both commands take the user id as the command parameter: accepting adds that user as a
        // friend, and declining removes them through the same hub.
        AcceptCommand = new Command<long>(async (userId) => { await HubServer.AddAsFriend(userId); });
        DeclineCommand = new Command<long>(async (userId) => { await HubServer.RemoveFriend(userId); });
    }

    private long _id;

    public long Id
    {
        get { return _id; }
        set { SetProperty(ref _id, value); }
    }

    private string _name;

    public string Name
    {
        get { return _name; }
        set { SetProperty(ref _name, value); }
    }

    private string _photoUri;

    public string PhotoUri
    {
        get { return _photoUri; }
        set { SetProperty(ref _photoUri, value); }
    }

    private DateTimeOffset? _lastSeen;

    public DateTimeOffset? LastSeen
    {
        get { return _lastSeen; }
        set
        {
            SetProperty(ref _lastSeen, value);
            // LastSeenString is computed, so SetProperty on the backing field alone would not tell
            // the view that the text changed.
            OnPropertyChanged(nameof(LastSeenString));
        }
    }

    private bool _isOnline;

    public bool IsOnline
    {
        get { return _isOnline; }
        set
        {
            SetProperty(ref _isOnline, value);
            OnPropertyChanged(nameof(OnlineStatusString));
        }
    }

    /// <summary>
    /// Empty while the user is online or when no last-seen time is known. Otherwise the time is
    /// converted to local time and shown after the localized prefix as day, abbreviated month,
    /// four-digit year and 24-hour time.
    /// </summary>
    public string LastSeenString =>
        IsOnline || LastSeen == null
            ? string.Empty
            : $"{AppResources.LastSeen} {LastSeen.Value.ToLocalTime():dd MMM yyyy, HH:mm}";

    public string OnlineStatusString => IsOnline ? AppResources.Online : AppResources.Offline;

    private bool _isIncomingRequest;

    public bool IsIncomingRequest
    {
        get { return _isIncomingRequest; }
        set { SetProperty(ref _isIncomingRequest, value); }
    }

    public bool IsRequest => IsIncomingRequest || IsOutcomingRequest;

    private bool _isOutcomingRequest;

    public bool IsOutcomingRequest
    {
        get { return _isOutcomingRequest; }
        set { SetProperty(ref _isOutcomingRequest, value); }
    }

    /// <summary>
    /// An outgoing request takes precedence, so when both flags are set the sent-request text is
    /// shown. With neither flag set, the text is empty.
    /// </summary>
    public string AcceptButtonText => IsOutcomingRequest ? AppResources.RequestSent
                                                         : IsIncomingRequest ? AppResources.AcceptIncomingRequest
                                                                             : string.Empty;


    public FriendUpdateType UpdateType { get; set; }
}
