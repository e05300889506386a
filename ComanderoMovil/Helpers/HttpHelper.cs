/*
 * Fetches a JSON document by HTTP GET from a full address and deserializes it into T. A
 * non-success status throws instead of returning a value.
 */
using ComanderoMovil;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ComanderoMovil.Helpers
{
    //Http Response Class
    public class HttpHelper<T>
    {
        public async Task<T> GetRestServiceDataAsync(string serviceAddress)
        {
            // The whole address goes into BaseAddress and is then requested as is, so the URL must
            // be absolute or the Uri constructor throws.
            HttpClient client = new HttpClient
            {
                BaseAddress = new Uri(serviceAddress)
            };
            HttpResponseMessage response = await client.GetAsync(client.BaseAddress);

            // A status outside 2xx throws HttpRequestException before the body is read.
            response.EnsureSuccessStatusCode();
            string result = await response.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<T>(result);
        }
    }
}
