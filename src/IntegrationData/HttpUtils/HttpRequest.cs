using UnityEngine;

namespace IntegrationData.HttpUtils
{
    /// <summary>
    /// A request for BaseSocialAdapter: Form is posted when set, else PostData, else Url is fetched
    /// with GET.
    /// </summary>
    public class HttpRequest
    {
        public string Url;
        public WWWForm Form;
        public byte[] PostData;
    }
}
