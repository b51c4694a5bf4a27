/*
 * Uploads a photo with a POST to account/SetPhoto and returns the body of a successful reply as
 * the file name in a SetPhotoResponse.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using DataTransferObjects;
using XOUser.Abstractions;
using XOUser.Extensions;
using XOUser.Responses;

namespace XOUser.HttpRequests
{
    public class SetPhotoRequest : RequestBase
    {
        private const string Controller = "account";

        private readonly string _content;

        public SetPhotoRequest(byte[] content) : base($"{Controller}/SetPhoto", HttpMethod.Post)
        {
            var dto = new PhotoDto
            {
                Bytes = content
            };
            // Serialized once in the constructor. System.Text.Json writes the byte array as a
            // base64 string, so the body is about a third larger than the photo.
            _content = JsonSerializer.Serialize(dto);
        }

        public override async Task<IResponse> SendRequest(HttpClient httpClient)
        {
            HttpRequestMessage request = new()
            {
                Method = Method,
                RequestUri = new Uri(BASE_ADDRESS + MethodName),
                Content = new StringContent(_content, Encoding.Default, "application/json")
            };

            HttpResponseMessage result = await httpClient.SendAsync(request);

            if (result.IsSuccessStatusCode == false)
                return await GetReason(result);

            SetPhotoResponse response = new()
            {
                FileName = await result.Content.ReadAsStringAsync()
            };

            return response;
        }
    }
}
