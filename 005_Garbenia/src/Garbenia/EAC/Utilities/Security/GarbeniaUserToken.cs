/*
 * Holds a customer's credentials in one of two forms: a username and password, or a prepared
 * authorization header. The customer id is required in both forms. Equality and hashing use only
 * the id, username and password, so the mutable AuthHeader can change without altering either.
 */
using System;

namespace Garbenia.EAC.Utilities.Security
{
    [Serializable]
    public class GarbeniaUserToken
    {
        private readonly string _customerid;
        private readonly string _username;
        private readonly string _password;
        private string _authHeader;

        public GarbeniaUserToken(string customerid, string username, string password)
        {
            // An empty id is rejected as well, with the same ArgumentNullException as null; the
            // password may be null or empty.
            if (string.IsNullOrEmpty(customerid)) throw new ArgumentNullException("customerid");
            if (string.IsNullOrEmpty(username)) throw new ArgumentNullException("username");

            this._customerid = customerid;
            this._username = username;
            this._password = password;
            this._authHeader = null;
        }

        public GarbeniaUserToken(string customerid, string authHeader)
        {
            if (string.IsNullOrEmpty(customerid)) throw new ArgumentNullException("customerid");

            this._customerid = customerid;
            this._username = null;
            this._password = null;
            this._authHeader = authHeader;
        }
        
        public string CustomerId
        {
            get { return _customerid; }
        }

        public string Username
        {
            get { return _username; }
        }

        public string Password
        {
            get { return _password; }
        }

        public string AuthHeader
        {
            get { return _authHeader; }
            set { _authHeader = value; }
        }

        public override bool Equals(object obj)
        {
            if (obj is GarbeniaUserToken)
            {
                var t = obj as GarbeniaUserToken;
                if (!string.Equals(_customerid, t._customerid)) return false;
                if (!string.Equals(_username, t._username)) return false;
                if (!string.Equals(_password, t._password)) return false;

                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Joining the fields without a separator keeps equal tokens on equal hash codes, while
            // unequal ones may collide. For example, ids a and ab with usernames bc and c both
            // hash the text abc.
            return String.Format("{0}{1}{2}",
                _customerid,
                _username,
                _password).GetHashCode();
        }
    }
}
