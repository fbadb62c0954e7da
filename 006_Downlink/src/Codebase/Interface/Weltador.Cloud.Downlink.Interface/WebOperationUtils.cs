/*
 * Maps exceptions to HTTP error responses on the server and maps those responses back to
 * exceptions on the client. ReturnError picks a handler by exception type. The handler writes an
 * "ErrorID:Message" custom header and a status code on WebOperationContext.Current, traces the
 * header and returns its text. The status codes are 401 for authorization, 404 for app, and 500
 * for internal and resource errors. TransformException reverses this by reading the status code
 * and the matching header, then splitting the header with HeaderErrorMessage. The server-side
 * methods must run inside a WCF web operation, where WebOperationContext.Current is set.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.ServiceModel.Web;
using System.Text;
using Weltador.Cloud.ObjectModel.Exceptions;

namespace Weltador.Cloud.Downlink.Interface
{
    public static class WebOperationUtils
    {
        /// <summary>
        /// Example: errorID "Unknown" and message "a\r\nb" give "Unknown:a  b", because each of the
        /// two characters becomes its own space.
        /// </summary>
        private static string FormatErrorHeader(string errorID, string message)
        {
            // the characters that are allowed in the custom error header is restricted. Newlines are not permitted.
            return string.Format("{0}:{1}", errorID, message.Replace("\n", " ").Replace("\r", " "));
        }

        /// <summary>
        /// The 404 status pairs with the AppError header, and TransformException reads that header
        /// back only on NotFound.
        /// </summary>
        private static string AddCloudAppErrorHeader(CloudAppException e)
        {
            var header = FormatErrorHeader(e.ErrorID.ToString(), e.Message);
            WebOperationContext.Current.OutgoingResponse.Headers["X-WELTADORCloud-AppError"] = header;
            WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.NotFound;
            Trace.TraceError(header);
            return header;
        }

        /// <summary>
        /// Internal and resource errors share status 500, so the client tells them apart by which
        /// header is present.
        /// </summary>
        private static string AddCloudInternalServerErrorHeader(CloudInternalServerException e)
        {
            string header = FormatErrorHeader(e.ErrorID.ToString(), e.Message);
            WebOperationContext.Current.OutgoingResponse.Headers["X-WELTADORCloud-CloudError"] = header;
            WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
            Trace.TraceError(header);
            return header;
        }

        /// <summary>
        /// Uplink authentication failures are traced as information and every other authorization
        /// failure as an error, though all of them get status 401.
        /// </summary>
        private static string AddCloudAuthorizationErrorHeader(CloudAuthorizationException e)
        {
            var header = FormatErrorHeader(e.ErrorID.ToString(), e.Message);
            WebOperationContext.Current.OutgoingResponse.Headers["X-WELTADORCloud-AuthorizationError"] = header;
            WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Unauthorized;
            if (e.ErrorID == CloudAuthorizationException.ErrorType.ERROR_UPLINK_AUTHENTICATION)
            {
                Trace.TraceInformation(header);
            }
            else
            {
                Trace.TraceError(header);
            }
            return header;
        }

        private static string AddCloudResourceErrorHeader(CloudResourceException e)
        {
            var header = FormatErrorHeader(e.ErrorID.ToString(), e.Message);
            WebOperationContext.Current.OutgoingResponse.Headers["X-WELTADORCloud-ResourceError"] = header;
            WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
            Trace.TraceError(header);
            return header;
        }

        /// <summary>
        /// Only the propagated-exception branches of ReturnError set this header.
        /// </summary>
        private static void AddCloudResourceMessageIdHeader(string messageId)
        {
            WebOperationContext.Current.OutgoingResponse.Headers["X-WELTADORCloud-MessageId"] = messageId;
        }

        /// <summary>
        /// Includes only one level of inner exception, and the text goes only to the trace, never
        /// into the response.
        /// </summary>
        private static string FormatExceptionMessage(Exception e)
        {
            var messageBuilder = new StringBuilder(e.Message + Environment.NewLine);

            if (e.InnerException != null)
            {
                messageBuilder.Append(string.Format("InnerException: {0}.", e.InnerException.Message));
                messageBuilder.Append(Environment.NewLine);
            }
            messageBuilder.Append(string.Format("Stack Trace: {0}.", e.StackTrace));
            messageBuilder.Append(Environment.NewLine);

            return messageBuilder.ToString();
        }

        /// <summary>
        /// The checks run in order and the first match wins, so if one of these exception types
        /// derives from another, reordering changes which header is sent.
        /// </summary>
        public static string ReturnError(Exception e)
        {
            if (e is CloudAuthorizationException)
            {
                return AddCloudAuthorizationErrorHeader(e as CloudAuthorizationException);
            }
            if (e is CloudAppException)
            {
                return AddCloudAppErrorHeader(e as CloudAppException);
            }
            if (e is CloudResourceException)
            {
                return AddCloudResourceErrorHeader(e as CloudResourceException);
            }
            // The type is matched by simple name, so a class of that name in any namespace takes
            // this branch, and the original exception is kept as the inner exception.
            if (e.GetType().Name == "PropagatedApplicationException")
            {
                var clientException = new CloudResourceException(CloudResourceException.ErrorType.ApplicationError, e.Message, e);

                ExtractAndAddMessageIdHeader(e);

                return AddCloudResourceErrorHeader(clientException);
            }
            if (e.GetType().Name == "PropagatedSystemException")
            {
                var clientException = new CloudResourceException(CloudResourceException.ErrorType.SystemError, e.Message, e);

                ExtractAndAddMessageIdHeader(e);

                return AddCloudResourceErrorHeader(clientException);
            }
            // A propagated security failure reaches the client as a 401 ApplicationNotAvailable
            // error, and the original exception is not attached.
            if (e.GetType().Name == "PropagatedSecurityException")
            {
                ExtractAndAddMessageIdHeader(e);

                return AddCloudAuthorizationErrorHeader(new CloudAuthorizationException(CloudAuthorizationException.ErrorType.ApplicationNotAvailable, e.Message));
            }

            // For any other exception the full details go only to the trace, while the client
            // receives just the message under the CloudError header.
            Trace.TraceError(FormatExceptionMessage(e));
            return AddCloudInternalServerErrorHeader(new CloudInternalServerException(e.Message));
        }

        /// <summary>
        /// Takes the text after the last "_MsgId_" in Source and sends it as a header only if it
        /// parses as an int. For example, "Svc_MsgId_42" sends "42", while "Svc_MsgId_4x" sends
        /// nothing. The header holds the text, not the parsed number.
        /// </summary>
        private static void ExtractAndAddMessageIdHeader(Exception e)
        {
            var source = e.Source;
            var index = source.LastIndexOf("_MsgId_", StringComparison.Ordinal);

            if (index >= 0)
            {
                source = source.Substring(index + ("_MsgId_").Length);

                int id;
                if (int.TryParse(source, out id))
                {
                    WebOperationUtils.AddCloudResourceMessageIdHeader(source);
                }
            }
        }

        /// <summary>
        /// The status code and header are already set by ReturnError, and the body repeats the
        /// header text as UTF-8 from position 0.
        /// </summary>
        public static Stream ReturnErrorStream(Exception e)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(ReturnError(e)));
        }

        /// <summary>
        /// This is the client-side inverse of ReturnError. It returns the original WebException
        /// when there is no response, the response is not HTTP, the status is unmapped, or a 500
        /// carries neither known header.
        /// </summary>
        public static Exception TransformException(WebException e)
        {
            Trace.TraceError(e.Message);

            if (e.Response != null)
            {
                var httpRes = e.Response as HttpWebResponse;
                if (httpRes != null)
                {
                    switch (httpRes.StatusCode)
                    {
                        case HttpStatusCode.Unauthorized:
                            // A missing header yields a null ErrorID, so TryParse fails and the
                            // result is Unknown with a null message. Only the parsed case keeps e
                            // as the inner exception.
                            var authorizationError = new HeaderErrorMessage(httpRes.Headers["X-WELTADORCloud-AuthorizationError"]);
                            CloudAuthorizationException.ErrorType authorizationErrorType;
                            if (Enum.TryParse(authorizationError.ErrorID, out authorizationErrorType))
                            {
                                return new CloudAuthorizationException(authorizationErrorType, authorizationError.Message, e);
                            }
                            return new CloudAuthorizationException(CloudAuthorizationException.ErrorType.Unknown, authorizationError.Message);
                        case HttpStatusCode.NotFound:
                            var appError = new HeaderErrorMessage(httpRes.Headers["X-WELTADORCloud-AppError"]);
                            CloudAppException.ErrorType appErrorType;
                            if (Enum.TryParse(appError.ErrorID, out appErrorType))
                            {
                                return new CloudAppException(appErrorType, appError.Message);
                            }
                            return new CloudAppException(CloudAppException.ErrorType.Unknown, appError.Message);
                        case HttpStatusCode.InternalServerError:
                            // CloudError is checked before ResourceError, and its error ID is
                            // dropped because only the message is carried over.
                            var header = httpRes.Headers["X-WELTADORCloud-CloudError"];
                            if (!string.IsNullOrEmpty(header))
                            {
                                var InternalServerError = new HeaderErrorMessage(header);
                                return new CloudInternalServerException(InternalServerError.Message, e);
                            }
                            else
                            {
                                header = httpRes.Headers["X-WELTADORCloud-ResourceError"];
                                if (!string.IsNullOrEmpty(header))
                                {
                                    var resourceError = new HeaderErrorMessage(header);
                                    CloudResourceException.ErrorType resourceErrorType;
                                    if (Enum.TryParse(resourceError.ErrorID, out resourceErrorType))
                                    {
                                        return new CloudResourceException(resourceErrorType, resourceError.Message);
                                    }
                                    return new CloudResourceException(CloudResourceException.ErrorType.Unknown, resourceError.Message);
                                }
                            }
                            return e;
                        default:
                            return e;
                    }
                }
                else
                {
                    return e;
                }
            }
            else
            {
                return e;
            }
        }

        /// <summary>
        /// Splits at the first colon so the message may itself contain colons. For example,
        /// "Unknown:a:b" gives ErrorID "Unknown" and Message "a:b".
        /// </summary>
        private class HeaderErrorMessage
        {
            public string ErrorID { get; set; }

            public string Message { get; set; }

            public HeaderErrorMessage(string headerValue)
            {
                var index = (headerValue ?? "").IndexOf(':');

                // A value with no colon, or with a colon at position 0 such as ":x", is used whole
                // for both ErrorID and Message, and a null value leaves both null.
                if (index > 0)
                {
                    ErrorID = headerValue.Substring(0, index);
                    Message = headerValue.Substring(index + 1);
                }
                else
                {
                    ErrorID = headerValue;
                    Message = headerValue;
                }
            }
        }
    }
}
