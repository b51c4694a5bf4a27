namespace Contracts.Enums;

public enum Stone { X, O }

public enum GameType { ThreeXThree, FiveXFive, TenXTen, FifteenXFifteen }

/// <summary>
/// The outcome of a finished game as one player sees it.
/// </summary>
public enum MatchOutcome { None, Win, Defeat, Draw }

public enum MatchResult { Win, Draw }

public enum FriendsStatus { NotFriends, Friends, WaitingForFriendApprove, WaitingForYourApprove }

/// <summary>
/// The order is the friends list's sort order: requests first.
/// </summary>
public enum FriendUpdateType { FriendRequestRecieved, FriendRequestSent, FriendRequestAccepted, CameOnline, CameOffline, Removed }

public enum CallFriendStatus { OutcomingCallRecieved, Accepted, Declined, Ignored, Busy, NoAnswer }

public enum MoveNotMadeReason { GameDoesntExist, NotYourTurn, CantMoveHere }

public enum ReactionType { Hello, Hmm, Thanks, Mistake, Custom }

public enum SnackNotificationType { FriendRequestReceived, FriendRequestAccepted, CallExpired, AccountRestricted }

public enum MessageType { Text }

public enum LoginType { Apple, Google }
