/*
 * String constants for the HTTP verbs that the service contract's WebInvoke attributes use.
 */
namespace Weltador.Cloud.Downlink.Interface
{
    public static class HttpMethod
    {
        public const string GET = "GET";
        public const string POST = "POST";
        public const string PUT = "PUT";
        public const string DELETE = "DELETE";
    }
}
