/*
 * Exposes the static HttpAuthorizationHelper through IHttpAuthorizationHelper by forwarding each
 * call, so callers hold an instance instead of calling the static class.
 */
using System;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;
using System.ServiceModel.Web;

namespace Garbenia.EAC.Utilities.Security
{
    public class HttpAuthorizationHelperAdapter : IHttpAuthorizationHelper
    {
        public string GenerateGarbeniaAuthorizationHeader(string username, string password)
        {
            return HttpAuthorizationHelper.GenerateGarbeniaAuthorizationHeader(username, password);
        }

        public string GenerateDeprecatedGarbeniaAuthorizationHeader(string username, string password)
        {
            return HttpAuthorizationHelper.GenerateDeprecatedGarbeniaAuthorizationHeader(username, password);
        }
 
        /// <summary>
        /// Gives the same out values and result as the static parser, which needs the Calberex
        /// scheme at the start of the header.
        /// </summary>
        public bool TryParseGarbeniaAuthorizationHeader(string header, out string username, out string passwordDigest, out string nonce, 
            out DateTime time)
        {
            return HttpAuthorizationHelper.TryParseGarbeniaAuthorizationHeader(header, out username, out passwordDigest, out nonce, out time);
        }
 
        public string GenerateBasicAuthorizationHeader(string username, string password)
        {
            return HttpAuthorizationHelper.GenerateBasicAuthorizationHeader(username, password);
        }

        /// <summary>
        /// Reads and writes the helper's static algorithm name. A set on any instance changes it
        /// for the whole process, including the stored-hash check in ValidateAuthorization's Basic
        /// path.
        /// </summary>
        public string HashAlgorithm
        {
            get { return HttpAuthorizationHelper.GARBENIA_HASH_ALGORITHM; }
            set { HttpAuthorizationHelper.GARBENIA_HASH_ALGORITHM = value; }
        }
    }
}
