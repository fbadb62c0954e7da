/*
 * Declares the WCF REST contract for the downlink service, which exposes resources under three
 * route families. Routes under "resources/" take a JSON-bound Call body, routes under "resource/"
 * pass the JSON body and response as raw streams, and routes under "binaryresource/" carry raw
 * bytes. Paged reads are sent as POST with pageSize and page in the query string, so that they can
 * also carry a request body. OPTIONS handlers answer the stream and binary routes. Each operation
 * returns a string or Stream, so its result and any error text reach the caller as the body.
 */
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Weltador.Cloud.Downlink.Interface
{
    [ServiceContract]
    [DataContractFormat]
    public interface ICloudService
    {
        /// <summary>
        /// A read is bound to POST rather than GET so that the Call body can travel with it, while
        /// paging comes from the query string.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = HttpMethod.POST,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "resources/{resource}?pageSize={pageSize}&page={page}")]
        string GetResource(string resource, int pageSize, int page, Call call);

        [OperationContract]
        [WebInvoke(Method = HttpMethod.PUT,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "resources/{resource}")]
        string PutResource(string resource, Call call);

        [OperationContract]
        [WebInvoke(Method = HttpMethod.DELETE,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "resources/{resource}")]
        string DeleteResource(string resource, Call call);

        /// <summary>
        /// Using Stream for both the parameter and the return value leaves the implementation to
        /// read and write the JSON text itself.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = HttpMethod.POST,
            ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "resource/{resource}?pageSize={pageSize}&page={page}")]
        Stream GetJsonResource(string resource, int pageSize, int page, Stream stream);

        [OperationContract]
        [WebInvoke(Method = HttpMethod.PUT,
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "resource/{resource}")]
        Stream PutJsonResource(string resource, Stream stream);

        [OperationContract]
        [WebInvoke(Method = HttpMethod.DELETE,
            ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "resource/{resource}")]
        Stream DeleteJsonResource(string resource, Stream stream);

        /// <summary>
        /// Binary reads are a plain GET with no request body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = HttpMethod.GET, UriTemplate = "binaryresource/{resource}")]
        Stream GetBinaryResource(string resource);

        [OperationContract]
        [WebInvoke(Method = HttpMethod.PUT, UriTemplate = "binaryresource/{resource}")]
        Stream PutBinaryResource(string resource, Stream stream);

        /// <summary>
        /// The verb is a literal here because HttpMethod defines no OPTIONS constant.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "OPTIONS", UriTemplate = "binaryresource/{resource}")]
        Stream GetBinaryOptions(string resource);

        [OperationContract]
        [WebInvoke(Method = "OPTIONS", UriTemplate = "resource/{resource}")]
        Stream GetOptions(string resource);
    }
}
