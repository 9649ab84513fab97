/*
 * Binds one hash algorithm name to SimpleHash. Hash salts with fresh random bytes on each call, so
 * equal inputs give different strings, and Verify reads the salt back from the stored value.
 */
namespace Garbenia.EAC.Utilities.Security
{
    public class DefaultHashProvider
    {
        private readonly string hashAlgorithm;

        public DefaultHashProvider(string hashAlgorithm)
        {
            this.hashAlgorithm = hashAlgorithm;
        }

        public string Hash(string plainText)
        {
            return SimpleHash.ComputeHash(plainText, hashAlgorithm, null);
        }

        public bool Verify(string plainText, string hashValue)
        {
            return SimpleHash.VerifyHash(plainText, hashAlgorithm, hashValue);
        }
    }
}
