using UnityEngine;

namespace IntegrationData.HttpUtils
{
    /// <summary>
    /// The finished request; www is null when Type is Timeout.
    /// </summary>
    public class HttpResponse
    {
        public HttpResponseType Type;
        public WWW www;
    }
}
