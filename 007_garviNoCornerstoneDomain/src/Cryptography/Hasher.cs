namespace Cryptography
{
    /// <summary>
    /// Password hashing with bcrypt ($2a$ hashes, salt and cost held in the hash itself).
    /// </summary>
    public class Hasher : IHasher
    {
        public string HashPassword(string password)
        {
            return BCrypt.Net.BCrypt.HashPassword(password, BCrypt.Net.BCrypt.GenerateSalt(10, 'a'));
        }

        /// <summary>
        /// A missing hash, or one not in bcrypt form, never matches.
        /// </summary>
        public bool CheckPassword(string password, string hash)
        {
            if (password == null || hash == null || !hash.StartsWith("$2"))
                return false;
            return BCrypt.Net.BCrypt.Verify(password, hash);
        }
    }
}
