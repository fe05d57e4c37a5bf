using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Evolution.Web
{
    public class AccountCreator
    {
        // These constants may be changed without breaking existing hashes.
        private const int SaltByteSize = 24;
        private const int HashByteSize = 24;
        private const int Iterations = 1300000;

        // These constants define the encoding and may not be changed.
        private const char Delimiter = ':';

        /// <summary>
        /// These are the field positions in the stored string "iterations:salt:hash" that
        /// CreateHash writes.
        /// </summary>
        private const int IterationIndex = 0;
        private const int SaltIndex = 1;
        private const int HashIndex = 2;

        /// <summary>
        /// Validation values are combined with |, so one result can report several problems at
        /// once.
        /// </summary>
        public static Validation GetValidationCode(string username, string password)
        {
            var validation = Validation.Success;

            if (!IsValidUsername(username))
                validation |= Validation.InvalidUsername;
            if (!IsValidPassword(password))
                validation |= Validation.InvalidPassword;


            return validation;
        }

        public static Validation GetValidationCodePass(string password, string passwordvalidation)
        {
            var validation = Validation.Success;
            
            if (!IsValidPassword(password))
            {
                validation |= Validation.InvalidPassword;
            }
            if (!IsValidValidationPassword(password, passwordvalidation))
            {
                validation |= Validation.InvalidValidationPassword;
            }
            return validation;
        }

        public static Validation GetValidationCode(string username, string email, string password,
            string passwordValidation)
        {
            var validation = Validation.Success;

            if (!IsValidUsername(username))
            {
                validation |= Validation.InvalidUsername;
            }
            // Email is optional. An empty value skips the format check.
            if (!string.IsNullOrEmpty(email))
            {
                if (!IsValidEmail(email))
                {
                    validation |= Validation.InvalidEmail;
                }
            }
            if (!IsValidPassword(password))
            {
                validation |= Validation.InvalidPassword;
            }
            if (!IsValidValidationPassword(password, passwordValidation))
            {
                validation |= Validation.InvalidValidationPassword;
            }
            return validation;
        }


        public static bool IsValidUsername(string username)
        {
            return !string.IsNullOrEmpty(username);
        }

        public static bool IsValidEmail(string email)
        {
            // \A and \Z anchor the whole string. IgnoreCase lets the lowercase classes accept
            // uppercase letters.
            return Regex.IsMatch(email,
                @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z",
                RegexOptions.IgnoreCase);
        }

        public static bool IsValidPassword(string password)
        {
            return !string.IsNullOrEmpty(password);
        }

        public static bool IsValidValidationPassword(string password, string passwordValidation)
        {
            return !string.IsNullOrEmpty(passwordValidation) && password == passwordValidation;
        }

        /// <summary>
        /// The output looks like "1300000:&lt;salt&gt;:&lt;hash&gt;". The 24 bytes of salt and of hash
        /// each encode to 32 Base64 characters.
        /// </summary>
        public static string CreateHash(string password)
        {
            // Generate a random salt
            var csprng = new RNGCryptoServiceProvider();
            var salt = new byte[SaltByteSize];
            csprng.GetBytes(salt);

            // Hash the password and encode the parameters
            var hash = Pbkdf2(password, salt, Iterations, HashByteSize);
            return Iterations + ":" +
                   Convert.ToBase64String(salt) + ":" +
                   Convert.ToBase64String(hash);
        }

        /// <summary>
        /// Computes the PBKDF2-SHA1 hash of a password .
        /// </summary>
        private static byte[] Pbkdf2(string password, byte[] salt, int iterations, int outputBytes)
        {
            // Rfc2898DeriveBytes implements PBKDF2 with HMAC-SHA1.
            var pbkdf2 = new Rfc2898DeriveBytes(password, salt, iterations);
            return pbkdf2.GetBytes(outputBytes);
        }

        public static bool IsCorrectPassword(string password, string correctHash)
        {
            // Extract the parameters from the hash
            char[] delimiter = {Delimiter};
            string[] split = correctHash.Split(delimiter);
            // Iterations and hash length come from the stored string, so existing hashes still
            // verify after the constants change. Malformed input throws.
            var iterations = int.Parse(split[IterationIndex]);
            var salt = Convert.FromBase64String(split[SaltIndex]);
            var hash = Convert.FromBase64String(split[HashIndex]);

            var testHash = Pbkdf2(password, salt, iterations, hash.Length);
            return SlowEquals(hash, testHash);
        }

        /*
         *  Compares two byte arrays in length-constant time. This comparison
         *  method is used so that password hashes cannot be extracted from
         *  on-line systems using a timing attack and then attacked off-line.
         * 
         *  parameter a the first bytes
         *  parameter b the second bytes
         *  return true if both byte arrays are the same, false if not
         */

        private static bool SlowEquals(byte[] a, byte[] b)
        {
            // A length mismatch already makes diff nonzero. The loop reads every byte with no
            // early exit.
            var diff = (uint) a.Length ^ (uint) b.Length;
            for (var i = 0; i < a.Length && i < b.Length; i++)
                diff |= (uint) a[i] ^ (uint) b[i];
            return diff == 0;
        }
    }
}
