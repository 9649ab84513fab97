/*
 * Builds and checks HTTP Authorization headers in two schemes. Basic carries Base64 of
 * username:password, and Calberex carries a username with a SHA-1 password digest over a random
 * nonce and a creation time. The generators build headers, the TryParse methods split them into
 * fields, and ValidateAuthorization compares a parsed header with known credentials. The RNG and
 * SHA-1 instance are shared and used under one lock. The class also reads the current WCF
 * request's header and changes the framework's WWW-Authenticate entry by reflection.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;
using System.ServiceModel.Web;
using System.Text.RegularExpressions;
using System.Net;
using System.Collections;
using Garbenia.EAC.Utilities.Security;

namespace Garbenia.EAC.Utilities.Security
{
    public static class HttpAuthorizationHelper
    {
        ////////////////////////////////////////////////////////////////////////////////
        #region Variables
        private static RandomNumberGenerator _random;
        /// <summary>
        /// SHA-1 is used only for Calberex digests; the stored-password check goes through
        /// SimpleHash with GARBENIA_HASH_ALGORITHM instead.
        /// </summary>
        private static HashAlgorithm _sha;
        private static Regex _regex;
        /// <summary>
        /// Serializes use of _random and _sha, since one HashAlgorithm instance must not hash on
        /// two threads at once.
        /// </summary>
        private static object _lockObject;
        #endregion // Variables

        ////////////////////////////////////////////////////////////////////////////////
        #region Private Members
        public const string AuthorizationScheme_Calberex = "Calberex";
        public const string AuthorizationScheme_Basic = "Basic";

        /// <summary>
        /// Public and mutable, so a change here, or through the adapter's HashAlgorithm, applies to
        /// every later Basic check against a stored hash.
        /// </summary>
        public static string GARBENIA_HASH_ALGORITHM = "SHA512";

        #endregion // Private Members

        ////////////////////////////////////////////////////////////////////////////////
        #region Constructor
        static HttpAuthorizationHelper()
        {
            _lockObject = new object();
            _random = new RNGCryptoServiceProvider();
            _sha = SHA1.Create();
            // Matches one key="value" pair with optional surrounding whitespace. The value cannot
            // contain a quote, and an empty value still matches.
            _regex = new Regex(@"^\s*(?<key>\w*)=\""(?<value>[^\""]*)\""\s*$",
                            RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.Singleline);
        }
        #endregion // Constructor

        /// <summary>
        /// Draws 16 random bytes under the lock and renders them with ToHex, giving a fresh nonce
        /// for each header.
        /// </summary>
        public static string GenerateNonce()
        {
            byte[] secretBytes = new byte[16];

            lock (_lockObject)
            {
                _random.GetBytes(secretBytes);
            }

            return secretBytes.ToHex();
        }
        /// <summary>
        /// Digest used in new headers: the deprecated digest with every space and '+' replaced by
        /// '_', so a Base64 value such as ab+c/= becomes ab_c/=. A null from an empty password
        /// stays null.
        /// </summary>
        public static string GeneratePasswordDigest(
                        string password,
                        string nonce,
                        DateTime time)
        {
            return GenerateDeprecatedPasswordDigest(password, nonce, time)?.Replace(' ', '_').Replace('+', '_');
        }

        /// <summary>
        /// Hashes the ASCII bytes of the nonce, time and password joined with no separator, then
        /// Base64-encodes the 20-byte SHA-1 result. The invariant-culture time text carries no
        /// fractional seconds, so a time re-parsed from a header's Created field gives the same
        /// digest if it names the same second.
        /// </summary>
        private static string GenerateDeprecatedPasswordDigest(
                        string password,
                        string nonce,
                        DateTime time)
        {
            // An empty or null password yields null rather than a digest of the nonce and time
            // alone.
            if (string.IsNullOrEmpty(password))
            {
                return null;
            }

            string token = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "{0}{1}{2}",
                        nonce,
                        time,
                        password);

            byte[] digestBytes = System.Text.Encoding.ASCII.GetBytes(token);
            byte[] digestHash;

            lock (_lockObject)
            {
                digestHash = _sha.ComputeHash(digestBytes);
            }

            return Convert.ToBase64String(digestHash);
        }

        /// <summary>
        /// Builds Basic plus Base64 of the ASCII text username:password. The parser splits at the
        /// first colon, so a colon inside the username would move into the password.
        /// </summary>
        public static string GenerateBasicAuthorizationHeader(string username, string password)
        {
            string basicHeaderToken = string.Format("{0}:{1}", username, password);
            string basicToken = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(basicHeaderToken));
            return string.Format("{0} {1}", AuthorizationScheme_Basic, basicToken);
        }

        /// <summary>
        /// Uses the same UTC instant for both the digest and the Created field, so the receiver can
        /// rebuild the digest from the header alone.
        /// </summary>
        public static string GenerateGarbeniaAuthorizationHeader(string username, string password)
        {
            DateTime now = DateTime.UtcNow;
            string nonce = GenerateNonce();
            // With an empty password this is null, the header carries PasswordDigest="", and
            // TryParseGarbeniaAuthorizationHeader rejects it.
            string digest = GeneratePasswordDigest(password, nonce, now);
            return string.Format("{0} Username=\"{1}\", PasswordDigest=\"{2}\", Nonce=\"{3}\", Created=\"{4}\"",
                AuthorizationScheme_Calberex,
                username,
                digest,
                nonce,
                now.ToString(DateTimeExtensions.GetCustomFormatString("s")));
        }

        /// <summary>
        /// Older header form using the raw Base64 digest. It computes at most five digests and
        /// stops at the first one that is null or has no space or '+'. After each digest that
        /// contains one, it draws a new nonce and time.
        /// </summary>
        public static string GenerateDeprecatedGarbeniaAuthorizationHeader(string username, string password)
        {
            DateTime now = DateTime.UtcNow;
            string nonce = GenerateNonce();
            string digest = GenerateDeprecatedPasswordDigest(password, nonce, now);
            for (int i = 5; i > 0; i--)
            {
                digest = GenerateDeprecatedPasswordDigest(password, nonce, now);

                if (digest == null || (!digest.Contains(" ") && !digest.Contains("+")))
                    break;

                now = DateTime.UtcNow;
                nonce = GenerateNonce();
            }

            return string.Format("{0} Username=\"{1}\", PasswordDigest=\"{2}\", Nonce=\"{3}\", Created=\"{4}\"",
                AuthorizationScheme_Calberex,
                username,
                digest,
                nonce,
                now.ToString(DateTimeExtensions.GetCustomFormatString("s")));
        }

        /// <summary>
        /// Returns the username from whichever scheme the header starts with, matched
        /// case-insensitively, or null for a null header or any other scheme. The Calberex parser
        /// fills the username as it reads fields, so a header missing other fields can still yield
        /// a name here. The Basic parser leaves the username null on any failure.
        /// </summary>
        public static string TryParseUsernameFromAuthorizationHeader(string header)
        {
            if (header == null)
                return null;

            string username = null;
            if (header.StartsWith(AuthorizationScheme_Basic, StringComparison.OrdinalIgnoreCase))
            {
                string password;
                TryParseBasicAuthorizationHeader(header, out username, out password);
            }
            else if (header.StartsWith(AuthorizationScheme_Calberex, StringComparison.OrdinalIgnoreCase))
            {
                string digest;
                string nonce;
                DateTime time;
                TryParseGarbeniaAuthorizationHeader(header, out username, out digest, out nonce, out time);
            }

            return username;
        }

        /// <summary>
        /// Any parse failure, unknown scheme, stale time or mismatch leaves the result false.
        /// </summary>
        public static bool ValidateAuthorization(string header, string username, string password)
        {
            bool matched = false;

            if (header != null)
            {
                if (header.StartsWith(AuthorizationScheme_Basic, StringComparison.OrdinalIgnoreCase))
                {
                    string u = "";
                    string p = "";
                    if (TryParseBasicAuthorizationHeader(header, out u, out p))
                    {
                        matched = string.Compare(username, u, StringComparison.Ordinal) == 0 && string.Compare(password, p, StringComparison.Ordinal) == 0;
                        
                        if (!matched) // the stored password may be a salted hash
                        {
                            // Second chance: treats the expected password as a SimpleHash value
                            // with its salt appended, and checks the header's plain password
                            // against it.
                            DefaultHashProvider hash = new DefaultHashProvider(GARBENIA_HASH_ALGORITHM);
                            matched = string.Compare(username, u, StringComparison.Ordinal) == 0 && hash.Verify(p, password);
                        }
                    }
                }
                else if (header.StartsWith(AuthorizationScheme_Calberex, StringComparison.OrdinalIgnoreCase))
                {
                    string u = "";
                    string digest = "";
                    string nonce = "";
                    DateTime time;
                    if (TryParseGarbeniaAuthorizationHeader(header, out u, out digest, out nonce, out time))
                    {
                        // Created must be less than 24 hours older than the current UTC time.
                        if (DateTime.UtcNow.Subtract(time) < TimeSpan.FromHours(24))
                        {
                            if (string.Compare(username, u, StringComparison.Ordinal) == 0)
                            {
                                // Both digest forms are rebuilt from the header's nonce and time
                                // and compared ordinally, so headers from either generator are
                                // accepted.
                                if (string.Compare(GeneratePasswordDigest(password, nonce, time),
                                        digest, StringComparison.Ordinal) == 0)
                                {
                                    matched = true;
                                }
                                else if (string.Compare(GenerateDeprecatedPasswordDigest(password, nonce, time), 
                                        digest, StringComparison.Ordinal) == 0)
                                {
                                    matched = true;
                                }
                                else
                                {
                                    matched = false;
                                }
                            }
                        }
                        else
                        {
                            matched = false;
                        }
                    }
                }
            }
            
            return matched;
        }


        /// <summary>
        /// Splits on spaces and requires the first part to be Basic in any case. It Base64-decodes
        /// the second part as ASCII and splits that at the first colon only, so decoded text
        /// user:p:w gives username user and password p:w. Bad Base64 or a missing colon returns
        /// false with both outs null.
        /// </summary>
        public static bool TryParseBasicAuthorizationHeader(
                        string header,
                        out string username,
                        out string password)
        {
            username = null;
            password = null;

            if (string.IsNullOrEmpty(header))
                return false;

            string[] parts = header.Split(new char[] { ' ' });

            if (parts == null || parts.Length < 2)
                return false;

            if (string.Compare(parts[0], AuthorizationScheme_Basic, true) != 0)
                return false;
            try
            {
                parts = System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(parts[1])).Split(new char[] { ':' }, 2);

                if (parts == null || parts.Length != 2)
                    return false;

                username = parts[0];
                password = parts[1];
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads a Calberex header into its four fields. It returns true only when the username,
        /// digest and nonce are non-empty and Created parsed.
        /// </summary>
        public static bool TryParseGarbeniaAuthorizationHeader(
                        string header,
                        out string username,
                        out string passwordDigest,
                        out string nonce,
                        out DateTime time)
        {
            username = null;
            passwordDigest = null;
            nonce = null;
            time = DateTime.MinValue;

            if (string.IsNullOrEmpty(header))
            {
                return false;
            }

            // Parse header
            if (header.IndexOf(AuthorizationScheme_Calberex) != 0)
            {
                // IndexOf here is case-sensitive, unlike the callers' StartsWith checks, so a
                // header beginning calberex passes those checks but is refused at this point.
                return false;
            }

            // Drops the scheme and the one character after it, which is taken to be the separating
            // space.
            header = header.Remove(0, AuthorizationScheme_Calberex.Length + 1);

            // Cleanup commas
            header = header.Replace(", ", ",");
            // For Calberex Username="u", PasswordDigest="d", Nonce="n", Created="t" this yields
            // four pairs; a value that holds a comma is split in two.
            string[] props = header.Split(new char[] { ',' });

            if (props == null || props.Length <= 1)
            {
                return false;
            }

            foreach (string prop in props)
            {
                if (!string.IsNullOrEmpty(prop))
                {
                    Match m = _regex.Match(prop);
                    if (m.Success)
                    {
                        string key = m.Groups["key"].Value;
                        string value = m.Groups["value"].Value;

                        // Keys match case-insensitively, unknown keys are skipped, and a repeated
                        // key keeps its last value. A Created value that fails to parse resets
                        // time to DateTime.MinValue, which fails the final check.
                        switch (key.ToUpperInvariant())
                        {
                            case "USERNAME":
                                username = value;
                                break;

                            case "PASSWORDDIGEST":
                                passwordDigest = value;
                                break;

                            case "NONCE":
                                nonce = value;
                                break;

                            case "CREATED":
                                DateTime.TryParse(value, out time);
                                break;
                        }
                    }
                }
            }

            return (!string.IsNullOrEmpty(username) &&
                    !string.IsNullOrEmpty(passwordDigest) &&
                    !string.IsNullOrEmpty(nonce) &&
                    time != DateTime.MinValue);
        }

        /// <summary>
        /// Replaces the static WebHeaderCollection table entry for WWW-Authenticate with a new
        /// entry built from the same parser and the flags below. The table is static, so this
        /// changes how every later WebHeaderCollection in the process treats that header. It relies
        /// on the private names HInfo, HeaderHashTable and Parser, and on the member order of the
        /// entry type.
        /// </summary>
        public static void EnableWWWAuthenticate()
        {
            Type headerClass = typeof(WebHeaderCollection).GetField("HInfo", BindingFlags.Static | BindingFlags.NonPublic).FieldType;

            object headers = headerClass.GetField("HeaderHashTable", BindingFlags.Static | BindingFlags.NonPublic).GetValue(headerClass);
            Hashtable headerHashTable = headers as Hashtable;
            object hInfo = headerHashTable["WWW-Authenticate"];
            Type hInfoType = hInfo.GetType();
            FieldInfo hInfoParserField = hInfoType.GetField("Parser", BindingFlags.Instance | BindingFlags.NonPublic);
            MemberInfo[] hInfoMethods = hInfoType.GetMembers(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
            ConstructorInfo hInfoConstructorInfo = hInfoMethods[6] as ConstructorInfo;

            object currentParser = hInfoParserField.GetValue(hInfo);

            object newHInfo = hInfoConstructorInfo.Invoke(new object[] {
                "WWW-Authenticate", /* header name, must equal "WWW-Authenticate" */
                false,              /* allow multi-value, do not care */
                false,              /* use comma as separator, do not care */
                true,
                currentParser, /* existing parser */
            });

            headerHashTable["WWW-Authenticate"] = newHInfo;
        }

        /// <summary>
        /// Returns the Authorization header of the current WCF web request. When that header is
        /// absent and both the username and password query parameters are non-empty, it returns a
        /// Basic header built from them; otherwise it returns null. It can only be used where
        /// WebOperationContext.Current is set.
        /// </summary>
        public static string CurrentHttpAuthHeader
        {
            get
            {
                string authHeader = WebOperationContext.Current.IncomingRequest.Headers["Authorization"];
                if (authHeader == null)
                {
                    string username = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters["username"];
                    string password = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters["password"];

                    if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                    {
                        authHeader = GenerateBasicAuthorizationHeader(username, password);
                    }
                }

                return authHeader;
            }
        }
    }
}
