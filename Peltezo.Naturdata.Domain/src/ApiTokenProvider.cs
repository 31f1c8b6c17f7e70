// Sign-in contract (OAuth 2.0 authorization-code exchange), as the replacement server's sign-in stand-in answers it:
//   BuildLoginUri: GET {identity:authorizeUrl}?response_type=code&client_id=<ClientId>&redirect_uri=<identity:returnUrl>&scope=openid
//   the browser ends at {identity:returnUrl}?code=<code> (or ?error=<error>&error_description=<text>)
//   TryToGetAccessToken(url): POST {identity:tokenUrl}, form grant_type=authorization_code&code=<code>&redirect_uri=<identity:returnUrl>&client_id=<ClientId>
//   answer: JSON {"access_token":"…","token_type":"Bearer","expires_in":<seconds>,"claims":[{"type":"…","value":"…"}]}
//   the service tasks then send "Authorization: <token_type> <access_token>" (AccessToken, TokenType).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Peltezo.Naturdata.Domain
{
    /// <summary>
    /// Keeps one token for the whole process in static state: TryToGetAccessToken sets it, while
    /// IsValid, Forget and the service tasks read or clear it.
    /// </summary>
    public static class ApiTokenProvider
    {
        public const string ClientId = "Peltezo.Naturdata.Client";

        /// <summary>
        /// The expiry is a UTC instant. It stays DateTime.MinValue until the first successful
        /// exchange, so IsValid fails before any sign-in.
        /// </summary>
        private static DateTime _expiresAt;

        public static string AccessToken { get; private set; }

        public static string TokenType { get; private set; }

        public static bool IsValid()
        {
            // Both checks must pass. A token stored with expires_in 600 stops counting as valid
            // 600 seconds after the exchange, with no refresh.
            return !string.IsNullOrEmpty(AccessToken) && DateTime.UtcNow < _expiresAt;
        }

        /// <summary>Drops the token, so that the next service call asks for a sign-in.</summary>
        public static void Forget()
        {
            // Only the token is cleared. TokenType and the expiry stay, but IsValid already fails
            // on the empty token.
            AccessToken = null;
        }

        public static Uri BuildLoginUri()
        {
            var settings = ConfigurationManager.AppSettings;
            // The client id and return url are escaped, but authorizeUrl is used as it stands and
            // must carry no query of its own, because "?" is appended to it.
            return new Uri(settings["identity:authorizeUrl"]
                + "?response_type=code&client_id=" + Uri.EscapeDataString(ClientId)
                + "&redirect_uri=" + Uri.EscapeDataString(settings["identity:returnUrl"])
                + "&scope=openid");
        }

        /// <summary>
        /// Exchanges the code in the url the sign-in page returned to for an access token and the user's claims.
        /// </summary>
        public static bool TryToGetAccessToken(string url, out List<UserClaim> claims, out string error)
        {
            claims = null;
            error = null;
            // The query is parsed by hand. It is split on "&", each pair is split at its first
            // "=", both sides are unescaped, "+" in a value becomes a space, and a key with no "="
            // maps to "". For example, "?code=a%2Fb+c" gives code "a/b c". Since "+" is replaced
            // before unescaping, "%2B" still yields a plus.
            var query = new Uri(url).Query.TrimStart('?').Split('&').Select(p => p.Split(new[] { '=' }, 2)).Aggregate(new NameValueCollection(), (q, p) => { q.Add(Uri.UnescapeDataString(p[0]), p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : ""); return q; });
            // An error answer wins even when the url also holds a code.
            if (!string.IsNullOrEmpty(query["error"]))
            {
                error = query["error"] + ": " + query["error_description"];
                return false;
            }
            var code = query["code"];
            if (string.IsNullOrEmpty(code))
            {
                // Only the part of the url before "?" goes into the message.
                error = "No authorization code in " + url.Split('?')[0];
                return false;
            }
            // Network, HTTP and JSON failures all end here as false, carrying the exception's
            // message.
            try
            {
                var settings = ConfigurationManager.AppSettings;
                var form = new NameValueCollection
                {
                    { "grant_type", "authorization_code" },
                    { "code", code },
                    { "redirect_uri", settings["identity:returnUrl"] },
                    { "client_id", ClientId }
                };
                string body;
                using (var client = new WebClient())
                {
                    // UploadValues posts the form url-encoded, and the reply bytes are read as
                    // UTF-8.
                    body = Encoding.UTF8.GetString(client.UploadValues(settings["identity:tokenUrl"], "POST", form));
                }
                var json = JObject.Parse(body);
                // Token, type, expiry and claims are stored before the access_token check. A reply
                // without a token therefore still overwrites TokenType and the expiry and hands
                // back claims, but it leaves AccessToken null, so IsValid fails.
                AccessToken = (string)json["access_token"];
                TokenType = (string)json["token_type"] ?? "Bearer";
                // If expires_in is missing, 3600 seconds is used, so such a token lasts one hour
                // from now.
                _expiresAt = DateTime.UtcNow.AddSeconds((double?)json["expires_in"] ?? 3600);
                // A missing or non-array "claims" gives an empty list. An entry without "type" or
                // "value" gets null there.
                claims = (json["claims"] as JArray ?? new JArray())
                    .Select(c => new UserClaim { Type = (string)c["type"], Value = (string)c["value"] })
                    .ToList();
                if (string.IsNullOrEmpty(AccessToken))
                {
                    error = "The token answer holds no access_token";
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }
    }
}
