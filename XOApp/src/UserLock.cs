namespace XOApp;

/// <summary>
/// Named locks: Lock takes the key if no one holds it.
/// </summary>
public static class UserLock
{
    private static readonly Dictionary<string, string> _locks = new();

    public static bool Lock(string key, string reason)
    {
        lock (_locks) return _locks.TryAdd(key, reason);
    }

    public static void Unlock(string key)
    {
        lock (_locks) _locks.Remove(key);
    }
}
