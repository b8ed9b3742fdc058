namespace Cryptography
{
    /// <summary>
    /// Turns passwords into stored hashes and checks a password against a stored hash.
    /// </summary>
    public interface IHasher
    {
        /// <summary>
        /// Hashes the password with a fresh salt; the result starts with "$2a$".
        /// </summary>
        string HashPassword(string password);

        /// <summary>
        /// True when the password hashes to the stored hash.
        /// </summary>
        bool CheckPassword(string password, string hash);
    }
}
