using System;
using System.Linq;
using System.Security.Cryptography;
using System.Web;

namespace d1.Models
{
    // Password hashes and the admin check that both controllers use.
    public static class Account
    {
        // Base64 of a 16-byte salt and a 20-byte PBKDF2 hash: 48 characters, within dbo.web.password's 50.
        public static string Hash(string password)
        {
            byte[] salt = new byte[16];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(salt);
            return Hash(password, salt);
        }

        static string Hash(string password, byte[] salt)
        {
            // 10000 iterations and a 20-byte output; changing either makes every stored hash fail
            // Verify.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, 10000))
                return Convert.ToBase64String(salt.Concat(pbkdf2.GetBytes(20)).ToArray());
        }

        public static bool Verify(string password, string hash)
        {
            // The first 16 decoded bytes are the salt. Rehashing with it must give the identical
            // Base64 string.
            return Hash(password, Convert.FromBase64String(hash).Take(16).ToArray()) == hash;
        }

        // An admin has logged in, or no admin account exists yet, so that a new site can add its first one.
        public static bool IsAdmin(HttpSessionStateBase session, webdbDataContext dc)
        {
            // Any existing admin row ends the no-login exception.
            return (session["login"] as string) == "admin" || !dc.webs.Any(a => a.type == "admin");
        }
    }
}
