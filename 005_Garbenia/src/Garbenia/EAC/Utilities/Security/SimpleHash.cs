using System;
using System.Text;
using System.Security.Cryptography;

namespace Garbenia.EAC.Utilities.Security
{
    /// <summary>
    /// Output is Base64 of the hash bytes followed by the salt bytes. VerifyHash relies on each
    /// algorithm's fixed hash length to split the salt off again.
    /// </summary>
    internal class SimpleHash
    {
        /// <summary>
        /// Computes a hash value using a specified hashing algorithm and adds
        /// the generated salt to the generated hash value.
        /// </summary>
        public static string ComputeHash
        (
            string plainText,
            string hashAlgorithm,
            byte[] saltBytes
        )
        {
            // A null salt means a new one is generated. VerifyHash always passes the recovered
            // salt instead, which may be empty but is never null.
            if (saltBytes == null)
            {
                // Define min and max salt sizes
                const int MIN_SALT_SIZE = 4;
                const int MAX_SALT_SIZE = 8;

                // Generate a random number for the size of the salt
                var rand = new Random();
                // The upper bound of Next is exclusive, so salts are 4 to 7 bytes. With SHA512 the
                // decoded result is 64 + 4..7 = 68..71 bytes.
                int saltSize = rand.Next(MIN_SALT_SIZE, MAX_SALT_SIZE);

                // Allocate the salt byte array
                saltBytes = new byte[saltSize];

                // Initialize a cryptographically secure random number generator
                var rng = new RNGCryptoServiceProvider();

                // Fill the salt with cryptographically strong byte values
                rng.GetNonZeroBytes(saltBytes);
                rng.Dispose();
            }

            // Convert plain text into a byte array
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // allocate array, which will hold plain text and salt
            var plainTextWithSaltBytes =
                    new byte[plainTextBytes.Length + saltBytes.Length];
            
            // Copy plain text bytes into resulting array
            int i;
            for (i = 0; i < plainTextBytes.Length; i++)
                plainTextWithSaltBytes[i] = plainTextBytes[i];
            
            // Append salt bytes to the resulting array
            for (i = 0; i < saltBytes.Length; i++)
                plainTextWithSaltBytes[plainTextBytes.Length + i] = saltBytes[i];

            // Null is treated like any unknown name and hashes with SHA512.
            if (null == hashAlgorithm)
                hashAlgorithm = "";

            // Because we support multiple hashing algorithms, we must define
            // hash object as a common (abstract) base class. We will specify the
            // actual hashing algorithm class later during object creation.
            HashAlgorithm hash;

            // Compute hash value of our plain text with appended salt.
            switch (hashAlgorithm.ToUpper())
            {
                case "MD5":
                    hash = new MD5CryptoServiceProvider();
                    break;

                case "SHA1":
                    hash = new SHA1Managed();
                    break;

                case "SHA256":
                    hash = new SHA256Managed();
                    break;

                case "SHA384":
                    hash = new SHA384Managed();
                    break;

                case "SHA512":
                    hash = new SHA512Managed();
                    break;

                // Must stay in step with the default in VerifyHash, which assumes a 512-bit hash
                // for unknown names.
                default:
                    hash = new SHA512Managed();
                    break;
            }

            // The plain text comes before the salt. VerifyHash reproduces this order by passing
            // the recovered salt back in.
            var hashBytes = hash.ComputeHash(plainTextWithSaltBytes);
            hash.Dispose();

            // Create array which will hold hash and original salt bytes
            var hashWithSaltBytes = new byte[hashBytes.Length +
                                               saltBytes.Length];

            // Copy hash bytes into resulting array
            for (int o = 0; o < hashBytes.Length; o++)
                hashWithSaltBytes[o] = hashBytes[o];

            // Append salt bytes to the result
            for (int p = 0; p < saltBytes.Length; p++)
                hashWithSaltBytes[hashBytes.Length + p] = saltBytes[p];

            // Convert result into a base64-encoded string
            return Convert.ToBase64String(hashWithSaltBytes);
        }

        /// <summary>
        /// Compares a hash of the specified plain text value to a given hash
        /// value. Plain text is hashed with the same salt value as the original
        /// hash.
        /// </summary>
        /// <param name="plainText">
        /// Plain text to be verified against the specified hash. The function
        /// does not check whether this parameter is null.
        /// </param>
        /// <param name="hashAlgorithm">
        /// Name of the hash algorithm. Allowed values are: "MD5", "SHA1",
        /// "SHA256", "SHA384", and "SHA512" (if any other value is specified
        /// SHA512 hashing algorithm will be used). This value is case-insensitive.
        /// </param>
        /// <param name="hashValue">
        /// Base64-encoded hash value produced by ComputeHash function. This value 
        /// includes the original salt appended to it.
        /// </param>
        /// <returns>
        /// If the computed hash matches the specified hash, the return
        /// value is true; otherwise, the function returns false.
        /// </returns>
        public static bool VerifyHash
        (
            string plainText,
            string hashAlgorithm,
            string hashValue
        )
        {
            // Convert base64-encoded hash value into a byte array.
            var hashWithSaltBytes = Convert.FromBase64String(hashValue);

            if (null == hashAlgorithm)
                hashAlgorithm = "";

            // We must know size of hash (without salt).
            int hashSizeInBits;
            // This size table must match the algorithms ComputeHash creates. A mismatch splits the
            // salt at the wrong offset and every check fails.
            switch (hashAlgorithm.ToUpper())
            {
                case "MD5":
                    hashSizeInBits = 128;
                    break;

                case "SHA1":
                    hashSizeInBits = 160;
                    break;

                case "SHA256":
                    hashSizeInBits = 256;
                    break;

                case "SHA384":
                    hashSizeInBits = 384;
                    break;

                // 64 hash bytes, so a 70-byte decoded value yields a 6-byte salt. A value of
                // exactly 64 bytes gives an empty salt, which ComputeHash uses as given.
                case "SHA512":
                    hashSizeInBits = 512;
                    break;

                default: // Same default as ComputeHash: SHA512
                    hashSizeInBits = 512;
                    break;
            }

            // Convert size of hash from bits to bytes.
            int hashSizeInBytes = hashSizeInBits / 8;

            // Make sure that the specified hash value is long enough.
            if (hashWithSaltBytes.Length < hashSizeInBytes)
                return false;

            // Allocate array to hold original salt bytes retrieved from hash.
            var saltBytes = new byte[hashWithSaltBytes.Length -
                                     hashSizeInBytes];

            // Copy salt from the end of the hash to the new array.
            for (int i = 0; i < saltBytes.Length; i++)
                saltBytes[i] = hashWithSaltBytes[hashSizeInBytes + i];

            // Compute a new hash string.
            string expectedHashString =
                        ComputeHash(plainText, hashAlgorithm, saltBytes);

            // If the computed hash matches the specified hash, the plain text value must be correct.
            return (hashValue == expectedHashString);
        }
    }
}
