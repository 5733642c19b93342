/*
 * Turns a password and a view ID into a deterministic Base64 string. The view ID supplies the
 * salt, PBKDF2 derives 32 bytes, and only those bytes are encoded, so the same inputs always give
 * the same 44-character result.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public class Rfc2898PasswordEncoder
{
    private const int _byteLength = 32;
    private const int _iterations = 1;

    public class EncodedPassword
    {
        public byte[] Hash { get; set; }
        public byte[] Salt { get; set; }
        public int Iterations { get; set; }
    }

    public static string EncodePassword(string password, string viewID)
    {
        //Try creating a new hash and salt for the user
        EncodedPassword encodedPassword = new EncodedPassword
        {
            Salt = CreateSalt(viewID),
            Iterations = _iterations
        };

        encodedPassword.Hash = CreateHash(password, encodedPassword.Salt, encodedPassword.Iterations);

        string encodedString = Convert.ToBase64String(encodedPassword.Hash);
        return encodedString;
    }

    /// <summary>
    /// The ASCII bytes of viewID are repeated to fill 32 bytes, so "ab" gives a,b,a,b and so on,
    /// and characters outside ASCII become '?'. An empty viewID makes the index lookup throw.
    /// </summary>
    private static byte[] CreateSalt(string viewID)
    {
        byte[] saltBytes = new byte[_byteLength];
        byte[] viewIDBytes = Encoding.ASCII.GetBytes(viewID);

        int count = 0;
        for (int i = 0; i < saltBytes.Length; ++i)
        {
            if(count >= viewIDBytes.Length)
            {
                count = 0;
            }

            saltBytes[i] = viewIDBytes[count];

            ++count;
        }

        return saltBytes;
    }

    private static byte[] CreateHash(string password, byte[] salt, int iterations)
    {
        byte[] hash = null;

        // Rfc2898DeriveBytes is PBKDF2 with HMAC-SHA1 here, run for _iterations rounds.
        Rfc2898DeriveBytes hashGenerator = new Rfc2898DeriveBytes(password, salt, iterations);
        if (hashGenerator != null)
        {
            //Whit eHash generator, a hash result will be generated, using the default hash generator Rfc2898
            hash = hashGenerator.GetBytes(_byteLength);
        }

        return hash;
    }


}
