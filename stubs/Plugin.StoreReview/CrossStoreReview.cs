// Plain stand-in for the Plugin.StoreReview package: a review request prints to Console.Out.
namespace Plugin.StoreReview;

public class CrossStoreReview
{
    public static CrossStoreReview Current { get; } = new();

    public Task RequestReview(bool testMode)
    {
        Console.WriteLine("[review] requested");
        return Task.CompletedTask;
    }
}
