using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// PlayerPrefs for ints that are signed with the keys set in GameManager.Awake, so a value written or
/// changed outside the game reads as the default.
/// </summary>
public class EncryptedPlayerPrefs
{
    public static string[] keys;

    static string Sign(string key, string value)
    {
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(key + ":" + value + ":" + string.Concat(keys)));
        return Convert.ToBase64String(hash);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetString(key, value + ":" + Sign(key, value.ToString()));
    }

    public static int GetInt(string key, int defaultValue)
    {
        string[] stored = PlayerPrefs.GetString(key).Split(':');
        if (stored.Length == 2 && stored[1] == Sign(key, stored[0]))
        {
            return int.Parse(stored[0]);
        }
        return defaultValue;
    }
}
