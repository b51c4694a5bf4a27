/*
 * Contract for a user that runs any IRequest with its own HttpClient.
 */
using System.Threading.Tasks;

namespace XOUser.Abstractions
{
    public interface IUser
    {
        Task<TResponse> MakeRequest<TResponse>(IRequest<TResponse> request);
    }
}
