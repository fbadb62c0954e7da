using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace Weltador.TouchApps.OnPremise.ServerRole.Tests
{
   /// <summary>
   /// A browser session of the admin portal on the running server: signed in through SignIn.aspx, it keeps the
   /// session cookie, gets pages and posts their forms back (the fields a browser would send: hidden fields with
   /// __VIEWSTATE/__EVENTVALIDATION, text boxes, checked boxes, selected options, plus the caller's values).
   /// Controls are named by their ID in the master page's content (ctl00$mainContentPlaceHolder$ID) or by their
   /// full name (with '$', e.g. the name of a button in a grid row).
   /// </summary>
   public sealed class PortalSession : IDisposable
   {
      /// <summary>
      /// WebForms gives controls inside the master page's content placeholder this prefix in their
      /// posted names.
      /// </summary>
      public const string CONTENT = "ctl00$mainContentPlaceHolder$";

      private readonly ServerFixture mServer;
      private readonly HttpClient mNoRedirect;

      /// <summary>A session that is not signed in yet.</summary>
      public PortalSession(ServerFixture server)
      {
         mServer = server;
         // Both clients share one cookie container, so the client that does not follow redirects
         // is signed in as well.
         CookieContainer cookies = new CookieContainer();
         Http = new HttpClient(new HttpClientHandler() { CookieContainer = cookies });
         mNoRedirect = new HttpClient(new HttpClientHandler() { CookieContainer = cookies, AllowAutoRedirect = false });
      }

      /// <summary>The client with the portal's session cookie.</summary>
      public HttpClient Http { get; private set; }

      /// <summary>The address of the last page got or posted (after redirects).</summary>
      public Uri Uri { get; private set; }

      /// <summary>Signs in as an ERP user of the fixture's system (ALAIN has the ADMINISTRATOR system privilege).</summary>
      public static PortalSession SignIn(ServerFixture server, string user = "ALAIN", string password = "alain")
      {
         PortalSession session = new PortalSession(server);
         string html = session.PostBack("SignIn.aspx", session.Get("SignIn.aspx"), "LoginButton", new Dictionary<string, string>()
         {
            { "SystemID", ServerFixture.SYSTEM_ID }, { "UserName", user }, { "Password", password }
         });
         // A good sign-in ends, after redirects, on CustomerPortal.aspx. Anywhere else means it
         // failed, and the page's failure notification text goes into the exception.
         if (!session.Uri.AbsolutePath.EndsWith("/CustomerPortal.aspx", StringComparison.OrdinalIgnoreCase))
         {
            // The caller never gets this session, so it is disposed here.
            session.Dispose();
            throw new InvalidOperationException("Sign-in failed: " + Regex.Match(html, "class=\"failureNotification\">([^<]*)<").Groups[1].Value);
         }
         return session;
      }

      /// <summary>The full name of a control in the master page's content, or the name itself when it is full.</summary>
      public static string Name(string control)
      {
         // A '$' marks a full name, such as ctl00$SignOut or a grid row's button, which is used as
         // it stands.
         return control.Contains("$") ? control : CONTENT + control;
      }

      /// <summary>Gets a page (path relative to the web root, with its query) and returns its HTML.</summary>
      public string Get(string page)
      {
         return Read(Http.GetAsync(mServer.Url + "/" + page).Result);
      }

      /// <summary>Gets a page that answers with a redirect, without following it; returns where it redirects to.</summary>
      public string Redirect(string page)
      {
         HttpResponseMessage response = mNoRedirect.GetAsync(mServer.Url + "/" + page).Result;
         // A response without a Location header is not a redirect.
         if (response.Headers.Location == null)
         {
            throw new HttpRequestException((int)response.StatusCode + " " + page + ": no redirect");
         }
         return response.Headers.Location.OriginalString;
      }

      /// <summary>
      /// Posts the form of the page's HTML back as a click on the control: a submit button is sent as its field,
      /// any other control (LinkButton, AutoPostBack list or box, grid command) as __EVENTTARGET with the argument.
      /// Returns the HTML of the answer (after redirects).
      /// </summary>
      public string PostBack(string page, string html, string control, IDictionary<string, string> values = null, string argument = "")
      {
         Dictionary<string, string> fields = Fields(html);
         string name = Name(control);
         // A browser sends the clicked submit button as a field of its own. Any other control
         // posts back through __EVENTTARGET and __EVENTARGUMENT, as __doPostBack does.
         if (Regex.IsMatch(html, "<input[^>]*type=\"(submit|image)\"[^>]*name=\"" + Regex.Escape(name) + "\""))
         {
            fields[name] = "x";
         }
         else
         {
            fields["__EVENTTARGET"] = name;
            fields["__EVENTARGUMENT"] = argument;
         }
         if (values != null)
         {
            foreach (KeyValuePair<string, string> value in values)
            {
               // A null value drops the field from the post, for example to send a box as
               // unchecked.
               if (value.Value == null)
               {
                  fields.Remove(Name(value.Key));
               }
               else
               {
                  fields[Name(value.Key)] = value.Value;
               }
            }
         }
         return Read(Http.PostAsync(mServer.Url + "/" + page, new FormUrlEncodedContent(fields)).Result);
      }

      /// <summary>The fields a browser sends with the form of the HTML (no buttons).</summary>
      public static Dictionary<string, string> Fields(string html)
      {
         Dictionary<string, string> fields = new Dictionary<string, string>();
         foreach (Match input in Regex.Matches(html, "<input[^>]*>"))
         {
            // An input without a type is a text box, as in HTML.
            string type = Attribute(input.Value, "type") ?? "text";
            string name = Attribute(input.Value, "name");
            // Buttons are left out because only the clicked one is sent, and unchecked boxes and
            // radios send nothing.
            if (name == null || type == "submit" || type == "button" || type == "image"
               || ((type == "checkbox" || type == "radio") && !input.Value.Contains("checked")))
            {
               continue;
            }
            // A checked box without a value sends "on", as browsers do.
            fields[name] = Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : "");
         }
         foreach (Match select in Regex.Matches(html, "<select[^>]*>(.*?)</select>", RegexOptions.Singleline))
         {
            string name = Attribute(select.Value, "name");
            MatchCollection options = Regex.Matches(select.Groups[1].Value, "<option[^>]*>");
            if (name == null || options.Count == 0)
            {
               continue;
            }
            // With no option marked selected, the first one is sent. With several, the last one
            // marked wins.
            Match chosen = options[0];
            foreach (Match option in options)
            {
               if (option.Value.Contains("selected"))
               {
                  chosen = option;
               }
            }
            fields[name] = Attribute(chosen.Value, "value");
         }
         foreach (Match area in Regex.Matches(html, "<textarea[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
         {
            // The text of a textarea is its content between the tags, HTML-decoded.
            fields[Attribute(area.Value, "name")] = WebUtility.HtmlDecode(area.Groups[1].Value);
         }
         return fields;
      }

      public void Dispose()
      {
         Http.Dispose();
         mNoRedirect.Dispose();
      }

      private static string Attribute(string tag, string name)
      {
         // Only double-quoted attributes preceded by whitespace are found. The value comes back
         // HTML-decoded.
         Match match = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
         return match.Success ? WebUtility.HtmlDecode(match.Groups[1].Value) : null;
      }

      private string Read(HttpResponseMessage response)
      {
         // With redirects followed, this is the final address, which tests check to see where a
         // post landed.
         Uri = response.RequestMessage.RequestUri;
         string html = response.Content.ReadAsStringAsync().Result;
         if (!response.IsSuccessStatusCode)
         {
            // Tags are stripped from the error page so that the exception message stays readable.
            throw new HttpRequestException((int)response.StatusCode + " " + Uri + ": " + Regex.Replace(html, "<[^>]*>", " "));
         }
         return html;
      }
   }
}
