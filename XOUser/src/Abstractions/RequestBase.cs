/*
 * Shared base for the HTTP request classes: it holds the relative method path and HTTP verb, and
 * turns a failed reply into a NotSuccessResponse.
 */
using System.Net.Http;
using System.Threading.Tasks;
using XOUser.Responses;

// Class for theHttpRequest messages

namespace XOUser.Abstractions
{
    public abstract class RequestBase : IRequest<IResponse>
    {
        /// <summary>
        /// Public and mutable; subclasses read it at send time, so changing it redirects requests
        /// sent afterwards.
        /// </summary>
        public static string BASE_ADDRESS = "https://api.gameservice.example/api/";

        public readonly string MethodName;
        public readonly HttpMethod Method;
        public RequestBase(string methodName, HttpMethod method)
        {
            MethodName = methodName;
            Method = method;
        }

        public abstract Task<IResponse> SendRequest(HttpClient httpClient);


        /// <summary>
        /// Reason reads e.g. "NotFound: Not Found", a newline, then the body, since StatusCode
        /// prints by enum name.
        /// </summary>
        public async Task<NotSuccessResponse> GetReason(HttpResponseMessage result)
        {
            NotSuccessResponse res = new()
            {
                Reason = $"{result.StatusCode}: {result.ReasonPhrase}\n" +
                $"{await result.Content.ReadAsStringAsync()}"
            };

            return res;
        }

    }
}
