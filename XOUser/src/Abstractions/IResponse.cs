namespace XOUser.Abstractions
{
    /// <summary>
    /// Marker for every reply a request can give.
    /// </summary>
    public interface IResponse
    {
    }
}
