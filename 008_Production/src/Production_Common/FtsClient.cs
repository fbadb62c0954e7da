using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Weltador.Cloud.Uplink
{
   /// <summary>
   /// Provides access to underlying FTS2 interface.
   /// Use static FtsFromAppServerUri to obtain default FTS endpoint.
   /// FTS operations supported: HEAD, POST, multipart/form-data, GET download.
   /// </summary>
   public class FtsClient
   {
      public FtsClient( Uri address, FtsOption option, int timeout )
      {
         Address = address;
         this._option = option;
         // Values at or above the maximum are capped, and values below the minimum fall back to
         // the default, not to the minimum. For example, 7,000,000 becomes 6,000,000; 20,000 is
         // kept; 10,000 or 0 becomes 3,000,000.
         this._timeout = timeout >= FtsClient.MaxTimeoutMilliseconds ? FtsClient.MaxTimeoutMilliseconds : timeout >= FtsClient.MinTimeoutMilliseconds ? timeout : FtsClient.DefaultTimeoutMilliseconds;
      }

      public const int MinTimeoutMilliseconds     =     15000;
      public const int DefaultTimeoutMilliseconds =   3000000;
      public const int MaxTimeoutMilliseconds     =   6000000;

      FtsOption _option;
      int _timeout;

      /// <summary>
      /// Derives FTS default universal address from corresponding AppSrv universal address.
      /// </summary>
      /// <param name="appServer">Specified AppSrv universal address.</param>
      /// <returns>FTS universal address.</returns>
      public static Uri FtsFromAppServerUri( Uri appServer )
      {
         return new Uri( appServer, "ifsfileservice/FileTransfer" );
      }

      /// <summary>
      /// FTS universal address accessed via FtsClient.
      /// </summary>
      public Uri Address { get; private set; }

      /// <summary>
      /// Pings the FTS service.
      /// </summary>
      /// <exception cref="System.Net.WebException">Thrown when FTS cannot be reached.</exception>
      public void Ping()
      {
         DebugUtil.TraceMessage( "Ping FTS" );
         try
         {
            SendHead();
         }
         catch( Exception exc )
         {
            DebugUtil.TraceError( "Ping error: " + ExceptionMessages( exc ) );
            // The exception is rethrown with its original stack after the message chain is traced.
            throw;
         }
      }

      /// <summary>
      /// Uploads a file from specified stream.
      /// Data from the stream is being read until EOF so after this operation stream current position is at EOF.
      /// No data is returned nor any finalization operation is performed.
      /// </summary>
      /// <param name="file">Path of the file to be uploaded.</param>
      /// <param name="source">Source file's content to be uploaded.</param>
      /// <param name="ticket">Optional ticket token.</param>
      /// <exception cref="System.ArgumentNullException">Thrown when file (path or name) or source stream is not specified.</exception>
      /// <exception cref="System.ArgumentException">Thrown when source stream is not readable.</exception>
      /// <exception cref="System.Net.WebException">Thrown when upload failed, for example if file or ticket are malformed.</exception>
      public void UploadFile( string file, Stream source, string ticket )
      {
         if( string.IsNullOrEmpty( file ) )
         {
            throw new ArgumentNullException( "file" );
         }
         if( source == null )
         {
            throw new ArgumentNullException( "source" );
         }
         if( source.CanRead == false )
         {
            throw new ArgumentException( "source not readable" );
         }

         DebugUtil.TraceMessage( "Uploading to FTS file " + file );
         try
         {
            if( _option.IsSet( FtsOption.SendHead ) )
            {
               SendHead();
            }

            string boundary;
            byte[] start, end;
            int overhead;
            // Without a ticket the stream is posted raw, with no multipart framing, and the file
            // name is used as the boundary value in the content type.
            if( string.IsNullOrEmpty( ticket ) )
            {
               boundary = file;
               start = null;
               end = null;
               overhead = 0;
            }
            else
            {
               boundary = CreateBoundary();
               start = UploadStart( boundary, file, ticket );
               end = UploadEnd( boundary );
               // The framing bytes go on the wire too, so they count toward ContentLength.
               overhead = start.Length + end.Length;
            }

            var request = GetRequest( Address, "POST", "multipart/form-data; boundary=" + boundary );
            // With buffering off, the length must be known before writing or the body must be
            // chunked. A non-seekable stream has no Length, so it forces chunking.
            request.AllowWriteStreamBuffering = false;
            if( _option.IsSet( FtsOption.SendChunked ) || !source.CanSeek )
            {
               request.SendChunked = true;
            }
            else
            {
               // Length counts the whole stream, so it matches the bytes sent only when the source
               // is positioned at its start.
               request.ContentLength = source.Length + overhead;
            }

            using( var target = request.GetRequestStream() )
            {
               if( ( start != null ) && start.Any() )
               {
                  target.Write( start, 0, start.Length );
               }
               source.CopyTo( target );
               if( ( end != null ) && end.Any() )
               {
                  target.Write( end, 0, end.Length );
               }
            }

            // GetResponse throws WebException on an error status, which is how a failed upload
            // surfaces. The response itself is not needed.
            using( GetResponse( request ) )
            {
            }
         }
         catch( Exception exc )
         {
            DebugUtil.TraceError( "Upload error: " + ExceptionMessages( exc ) );
            throw;
         }
      }

      /// <summary>
      /// Downloads a file and returns stream with its content.
      /// </summary>
      /// <param name="file">Path of the file to be downloaded.</param>
      /// <param name="ticket">File transfer ticket that is correct (applied after authentication) and not expired.</param>
      /// <param name="requestType">Request type used for download via internal FTS2 interface.</param>
      /// <returns>Response stream with file's content.</returns>
      /// <exception cref="System.ArgumentNullException">Thrown when file or ticket is not specified.</exception>
      /// <exception cref="System.Net.WebException">Thrown when download failed, for example if file or ticket are malformed or expired.</exception>
      public Stream DownloadFile( string file, string ticket, RequestType requestType )
      {
         if( string.IsNullOrEmpty( file ) )
         {
            throw new ArgumentNullException( "file" );
         }
         if( string.IsNullOrEmpty( ticket ) )
         {
            throw new ArgumentNullException( "ticket" );
         }

         DebugUtil.TraceMessage( "Downloading from FTS file " + file );
         try
         {
            var address = GetDownloadAddress( file, ticket, requestType );
            var body = GetDownloadBody( file, ticket, requestType );
            var method = GetDownloadMethod( requestType );

            var request = GetRequest( address, method, "application/x-www-form-urlencoded; charset=UTF8" );
            if( ( body != null ) && body.Any() )
            {
               request.ContentLength = body.Length;
               using( var target = request.GetRequestStream() )
               {
                  target.Write( body, 0, body.Length );
               }
            }

            // The caller owns the returned stream and must dispose it to release the response.
            var response = GetResponse( request );
            return response.GetResponseStream();
         }
         catch( Exception exc )
         {
            DebugUtil.TraceError( "Download error: " + ExceptionMessages( exc ) );
            throw;
         }
      }

      Uri GetDownloadAddress( string file, string ticket, RequestType requestType )
      {
         var address = Address;
         if( requestType == RequestType.Get )
         {
            // For GET the encoded ticket and file go in the query string; any other request type
            // sends them as the form body.
            address = new UriBuilder( address ) { Query = Encode( file, ticket ) }.Uri;
         }
         return address;
      }

      static byte[] GetDownloadBody( string file, string ticket, RequestType requestType )
      {
         byte[] body = null;
         if( requestType != RequestType.Get )
         {
            body = Encoding.UTF8.GetBytes( Encode( file, ticket ) );
         }
         return body;
      }

      static string GetDownloadMethod( RequestType requestType )
      {
         return requestType == RequestType.Get ? "GET" : "POST";
      }

      /// <summary>
      /// For example, file "a b.txt" with ticket "t/1" gives
      /// "FILE_TRANSFER_TICKET=t%2F1&amp;FILE_NAME=a%20b.txt".
      /// </summary>
      static string Encode( string file, string ticket )
      {
         var request = new StringBuilder();
         request.Append( "FILE_TRANSFER_TICKET=" );
         request.Append( Uri.EscapeDataString( ticket ) );
         request.Append( "&FILE_NAME=" );
         request.Append( Uri.EscapeDataString( file ) );
         return request.ToString();
      }

      void SendHead()
      {
         using( GetResponse( GetRequest( Address, "HEAD", null ) ) )
         {
         }
      }

      HttpWebRequest GetRequest( Uri address, string method, string contentType )
      {
         var request = (HttpWebRequest)WebRequest.Create( address );
         // The timeout is applied only when a content type is given. The HEAD request from
         // SendHead therefore keeps the HttpWebRequest default.
         if( string.IsNullOrEmpty( contentType ) == false )
         {
            request.ContentType = contentType;
            request.Timeout = _timeout;
         }
         request.Method = method;
         request.KeepAlive = _option.IsSet( FtsOption.KeepAlive );
         request.UseDefaultCredentials = _option.IsSet( FtsOption.UseDefaultCredentials );
         request.PreAuthenticate = _option.IsSet( FtsOption.PreAuthenticate );
         request.UnsafeAuthenticatedConnectionSharing = _option.IsSet( FtsOption.UnsafeAuthenticatedConnectionSharing );
         // This sets the shared ServicePoint for the host, so it also affects other requests to
         // the same endpoint.
         request.ServicePoint.Expect100Continue = _option.IsSet( FtsOption.Expect100Continue );
         return request;
      }

      static HttpWebResponse GetResponse( HttpWebRequest request )
      {
         return (HttpWebResponse)request.GetResponse();
      }

      static string CreateBoundary()
      {
         // The boundary is the current tick count in hex after a fixed dash prefix.
         return "---------------------------" + DateTime.Now.Ticks.ToString( "x", CultureInfo.InvariantCulture );
      }

      static byte[] UploadStart( string boundary, string file, string ticket )
      {
         var buffer = new StringBuilder();
         buffer.Append( "--" );
         buffer.Append( boundary );
         buffer.Append( "\r\nContent-Disposition: form-data; name=\"FILE_TRANSFER_TICKET\"\r\n\r\n" );
         buffer.Append( ticket );
         buffer.Append( "\r\n--" );
         buffer.Append( boundary );
         buffer.Append( "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" );
         // The file name is escaped so quotes or line breaks in it cannot end the header.
         buffer.Append( Uri.EscapeDataString( file ) );
         buffer.Append( "\"\r\nContent-Type: application/octet-stream\r\n\r\n" );
         return Encoding.UTF8.GetBytes( buffer.ToString() );
      }

      static byte[] UploadEnd( string boundary )
      {
         var buffer = new StringBuilder();
         buffer.Append( "\r\n--" );
         buffer.Append( boundary );
         // The trailing "--" marks the final boundary that closes the multipart body.
         buffer.Append( "--\r\n" );
         return Encoding.UTF8.GetBytes( buffer.ToString() );
      }

      static string ExceptionMessages( Exception ex )
      {
         var messages = ex.Message;
         // This walks the whole InnerException chain, one message per line.
         while( ( ex = ex.InnerException ) != null )
         {
            messages += "\r\n" + ex.Message;
         }
         return messages;
      }
   }

   public static class FtsClientExtensions
   {
      [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Not null from CreateFtsClient" )]
      public static Stream DownloadFile( this FtsClient client, string file, string ticket )
      {
         if( client == null )
         {
            throw new ArgumentNullException( "client" );
         }
         return client.DownloadFile( file, ticket, RequestType.Post );
      }

      public static bool IsSet( this FtsOption option, FtsOption value )
      {
         // This is true only when every bit of value is set. A zero value is always reported as
         // set.
         return ( option & value ) == value;
      }
   }
}
