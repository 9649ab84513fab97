/*
 * Builds HTTP Authorization header values from a username and password, in Basic form and in two
 * Garbenia forms.
 */
using System;

namespace Garbenia.EAC.Utilities.Security
{
    public interface IHttpAuthorizationHelper
    {
        string GenerateBasicAuthorizationHeader(string username, string password);

        string GenerateGarbeniaAuthorizationHeader(string username, string password);

        string GenerateDeprecatedGarbeniaAuthorizationHeader(string username, string password);

        /// <summary>
        /// Parses only the Garbenia form, giving back a password digest rather than the password,
        /// along with a nonce and a time.
        /// </summary>
        bool TryParseGarbeniaAuthorizationHeader(string header, out string username, out string passwordDigest, out string nonce, out DateTime time);
    }
}
