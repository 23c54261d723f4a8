// Stand-in for the game's native encryption library (ExternalLib): AES-CBC with a fixed key, as base64 text.
using System;
using System.Security.Cryptography;
using System.Text;

public class ExternalLib
{
    static readonly byte[] m_key = Encoding.ASCII.GetBytes("city-game-iapkey");
    static readonly byte[] m_iv = Encoding.ASCII.GetBytes("city-game-iap-iv");

    public static string EncryptString(string text)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = m_key;
            return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), m_iv));
        }
    }

    public static string DecryptString(string text)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = m_key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), m_iv));
        }
    }
}
