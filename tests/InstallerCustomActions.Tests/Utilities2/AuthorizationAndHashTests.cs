/*
 * Exercises the authorization helpers and the salted hash provider. Digest headers are generated,
 * parsed and validated against a user and password, and expiry is checked with headers built by
 * hand at a chosen creation time. Basic headers are checked against both plain and hashed stored
 * passwords. User-token equality is pinned down. Each hash algorithm's salted output is decoded to
 * measure its salt.
 */
using System;
using System.Globalization;
using Garbenia.EAC.Utilities.Security;
using Xunit;

namespace InstallerCustomActions.Tests.Utilities2
{
    public class AuthorizationAndHashTests
    {
        /// <summary>
        /// Builds a digest header the way the generator does, but with a caller-chosen Created
        /// time, so expiry can be tested without waiting. Created is written in invariant culture
        /// with no zone. The nonce given to the digest must be the same one placed in the header,
        /// or validation would fail.
        /// </summary>
        private static string DigestHeader(string user, string password, DateTime created)
        {
            var nonce = HttpAuthorizationHelper.GenerateNonce();
            return string.Format("Calberex Username=\"{0}\", PasswordDigest=\"{1}\", Nonce=\"{2}\", Created=\"{3}\"",
                user, HttpAuthorizationHelper.GeneratePasswordDigest(password, nonce, created), nonce,
                created.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
        }

        [Fact]
        public void Digest_header_from_the_adapter_validates_only_with_its_user_and_password()
        {
            var header = new HttpAuthorizationHelperAdapter().GenerateGarbeniaAuthorizationHeader("alice", "s3cret");

            Assert.StartsWith("Calberex Username=\"alice\", PasswordDigest=\"", header);
            Assert.True(HttpAuthorizationHelper.ValidateAuthorization(header, "alice", "s3cret"));
            Assert.False(HttpAuthorizationHelper.ValidateAuthorization(header, "alice", "other"));
            Assert.False(HttpAuthorizationHelper.ValidateAuthorization(header, "bob", "s3cret"));
            // The user name can be read from the header alone, without knowing the password.
            Assert.Equal("alice", HttpAuthorizationHelper.TryParseUsernameFromAuthorizationHeader(header));
        }

        [Fact]
        public void Digest_header_parses_into_its_parts_and_the_deprecated_form_still_validates()
        {
            string user, digest, nonce;
            DateTime created;
            var header = HttpAuthorizationHelper.GenerateDeprecatedGarbeniaAuthorizationHeader("alice", "s3cret");

            Assert.True(HttpAuthorizationHelper.TryParseGarbeniaAuthorizationHeader(header, out user, out digest, out nonce, out created));
            Assert.Equal("alice", user);
            // The nonce comes back as 32 characters. Created is compared with UtcNow, so the
            // generator stamps headers in UTC.
            Assert.Equal(32, nonce.Length);
            Assert.True(DateTime.UtcNow - created < TimeSpan.FromMinutes(1));
            // The deprecated generator's header is accepted by the same ValidateAuthorization as
            // the current form.
            Assert.True(HttpAuthorizationHelper.ValidateAuthorization(header, "alice", "s3cret"));
        }

        /// <summary>
        /// Ages of 25 and 23 hours bracket the 24-hour limit: 23 hours back still validates and 25
        /// hours back does not. Values closer to 24 would let the outcome depend on how long the
        /// test takes.
        /// </summary>
        [Theory]
        [InlineData(-25, false)]
        [InlineData(-23, true)]
        public void Digest_header_expires_after_24_hours(int hours, bool valid)
        {
            var header = DigestHeader("alice", "s3cret", DateTime.UtcNow.AddHours(hours));

            Assert.Equal(valid, HttpAuthorizationHelper.ValidateAuthorization(header, "alice", "s3cret"));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("Calberex Username=\"alice\"")]
        [InlineData("Calberex Username=\"alice\", Nonce=\"n\", Created=\"2020-01-01T00:00:00\"")]
        [InlineData("Bearer Username=\"alice\", PasswordDigest=\"d\", Nonce=\"n\", Created=\"2020-01-01T00:00:00\"")]
        public void Digest_header_without_every_part_does_not_parse(string header)
        {
            string user, digest, nonce;
            DateTime created;

            Assert.False(HttpAuthorizationHelper.TryParseGarbeniaAuthorizationHeader(header, out user, out digest, out nonce, out created));
        }

        [Fact]
        public void Basic_header_validates_against_a_plain_or_salted_hash_password_of_the_same_user()
        {
            var header = HttpAuthorizationHelper.GenerateBasicAuthorizationHeader("alice", "s3cret");
            // The stored value is a salted hash made with the helper's own algorithm. Validation
            // accepts either that hash or the plain password, but still only for the matching
            // user.
            var stored = new DefaultHashProvider(HttpAuthorizationHelper.GARBENIA_HASH_ALGORITHM).Hash("s3cret");

            // The expected text pins the exact encoding the generator produces, with one space
            // after the scheme word.
            Assert.Equal("Basic YWxpY2U6czNjcmV0", header);
            Assert.Equal("alice", HttpAuthorizationHelper.TryParseUsernameFromAuthorizationHeader(header));
            Assert.True(HttpAuthorizationHelper.ValidateAuthorization(header, "alice", "s3cret"));
            Assert.True(HttpAuthorizationHelper.ValidateAuthorization(header, "alice", stored));
            Assert.False(HttpAuthorizationHelper.ValidateAuthorization(header, "bob", stored));
        }

        /// <summary>
        /// None of these is the Basic scheme carrying a valid Base64 user:password payload, so each
        /// must return false rather than throw.
        /// </summary>
        [Theory]
        [InlineData("Basic")]
        [InlineData("Basic !!!")]
        [InlineData("Basic YWxpY2U=")]
        [InlineData("Digest YWxpY2U6czNjcmV0")]
        public void Basic_header_that_is_not_user_colon_password_in_base64_does_not_parse(string header)
        {
            string user, password;

            Assert.False(HttpAuthorizationHelper.TryParseBasicAuthorizationHeader(header, out user, out password));
        }

        [Fact]
        public void GarbeniaUserToken_equality_covers_customer_user_and_password_but_not_the_header()
        {
            // AuthHeader is set only on the first token, yet the tokens compare equal and share a
            // hash code, so equality and hashing ignore it.
            var token = new GarbeniaUserToken("c1", "alice", "pw") { AuthHeader = "Basic x" };

            Assert.Equal(token, new GarbeniaUserToken("c1", "alice", "pw"));
            Assert.Equal(token.GetHashCode(), new GarbeniaUserToken("c1", "alice", "pw").GetHashCode());
            Assert.NotEqual(token, new GarbeniaUserToken("c1", "alice", "other"));
            Assert.NotEqual(token, new GarbeniaUserToken("c2", "alice", "pw"));
            // An empty user name throws ArgumentNullException, not plain ArgumentException,
            // because Assert.Throws checks the exact type. A null first argument to the
            // two-argument constructor throws the same.
            Assert.Throws<ArgumentNullException>(() => new GarbeniaUserToken("c1", "", "pw"));
            Assert.Throws<ArgumentNullException>(() => new GarbeniaUserToken(null, "Basic x"));
        }

        /// <summary>
        /// The second value is the digest size in bytes. Lower-case sha256 is accepted, so names
        /// are matched regardless of case. An unknown name yields a 64-byte digest, the same size
        /// as SHA512.
        /// </summary>
        [Theory]
        [InlineData("MD5", 16)]
        [InlineData("SHA1", 20)]
        [InlineData("sha256", 32)]
        [InlineData("SHA384", 48)]
        [InlineData("SHA512", 64)]
        [InlineData("unknown", 64)]
        public void Salted_hash_appends_a_fresh_salt_and_verifies_only_the_same_text(string algorithm, int hashBytes)
        {
            var provider = new DefaultHashProvider(algorithm);
            var hash = provider.Hash("pässword");
            // The stored string is Base64 of digest and salt together, so decoded length minus
            // digest size is the salt length. For example, an MD5 hash decoding to 22 bytes has a
            // 6-byte salt.
            var saltBytes = Convert.FromBase64String(hash).Length - hashBytes;

            Assert.InRange(saltBytes, 4, 8);
            // Hashing the same text twice gives different strings because each call draws a new
            // salt, so Verify has to read the salt back out of the stored string.
            Assert.NotEqual(hash, provider.Hash("pässword"));
            Assert.True(provider.Verify("pässword", hash));
            // The non-ASCII text and its ASCII lookalike must not verify against each other.
            Assert.False(provider.Verify("password", hash));
        }

        [Fact]
        public void Salted_hash_of_another_algorithm_or_too_short_does_not_verify()
        {
            var md5 = new DefaultHashProvider("MD5").Hash("pw");

            // An MD5 hash decodes to at most 24 bytes, shorter than a 64-byte SHA512 digest, yet
            // Verify returns false instead of throwing. Against SHA1 the lengths can overlap, and
            // the mismatch still gives false.
            Assert.False(new DefaultHashProvider("SHA512").Verify("pw", md5));
            Assert.False(new DefaultHashProvider("SHA1").Verify("pw", md5));
            // Text that is not Base64 is not caught; the FormatException reaches the caller.
            Assert.Throws<FormatException>(() => new DefaultHashProvider("MD5").Verify("pw", "not base64!"));
        }
    }
}
