/*
 * Holds two address constants and a helper that hashes text with SHA-256 over its UTF-8 bytes.
 */
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class Password
{
    public static readonly string UrlVertretungsplan = "https://teamserver.example/assets/passwords/vertretungsplan.txt";
    public static readonly string UrlSchoolCalendar = "https://teamserver.example/assets/passwords/schoolcalendar.txt";

    public static string EncodeSha256(string str)
    { 
        SHA256Managed crypt = new SHA256Managed();
        StringBuilder hash = new StringBuilder();
        byte[] crypto = crypt.ComputeHash(Encoding.UTF8.GetBytes(str));

        foreach (byte theByte in crypto)
        {
            // "x2" writes each byte as two lowercase hex digits, so the 32-byte hash yields 64
            // characters.
            hash.Append(theByte.ToString("x2"));
        }
        return hash.ToString();
    }
}
