/*
 * Contract for request objects that send themselves through a supplied HttpClient, yielding
 * TResponse.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace XOUser.Abstractions
{
    public interface IRequest<TResponse>
    {
        Task<TResponse> SendRequest(HttpClient httpClient);
    }
}
