/*
 * Three outcomes of an HTTP call; Success is 0, Error 1, Timeout 2.
 */
namespace IntegrationData.HttpUtils
{
    public enum HttpResponseType
    {
        Success = 0,
        Error,
        Timeout
    }
}
