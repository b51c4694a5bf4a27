// Plain stand-in for the Plugin.LocalNotification package: it keeps the shown requests and prints each to Console.Out.
namespace Plugin.LocalNotification;

public class LocalNotificationCenter
{
    public static LocalNotificationCenter Current { get; } = new();

    public List<NotificationRequest> Pending { get; } = new();

    public Task<bool> AreNotificationsEnabled() => Task.FromResult(true);

    /// <summary>
    /// Gives true at once without asking the user, unlike the real plugin, which can show the
    /// platform's permission prompt.
    /// </summary>
    public Task<bool> RequestNotificationPermission() => Task.FromResult(true);

    public Task<bool> Show(NotificationRequest request)
    {
        Pending.RemoveAll(r => r.NotificationId == request.NotificationId);
        Pending.Add(request);
        Console.WriteLine($"[notification] id={request.NotificationId} title={request.Title} at={request.Schedule.NotifyTime:yyyy-MM-dd HH:mm} repeat={request.Schedule.NotifyRepeatInterval}");
        return Task.FromResult(true);
    }
}

public class NotificationRequest
{
    public int NotificationId { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public string ReturningData { get; set; }
    public AndroidOptions Android { get; set; } = new();
    public NotificationRequestSchedule Schedule { get; set; } = new();
}

public class AndroidOptions
{
    public AndroidIcon IconSmallName { get; set; } = new();
}

public class AndroidIcon
{
    public string ResourceName { get; set; }
}

public class NotificationRequestSchedule
{
    public NotificationRepeat RepeatType { get; set; }
    public TimeSpan? NotifyRepeatInterval { get; set; }
    public DateTime? NotifyTime { get; set; }
}

public enum NotificationRepeat { No, TimeInterval }
