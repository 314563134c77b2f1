// Stand-in for SecPlayerPrefs (the real package is not on this machine): SecurePlayerPrefs with the members the game
// calls. Values are stored plainly through UnityEngine.PlayerPrefs under the same keys; it is not a secure store.
using UnityEngine;

namespace SecPlayerPrefs
{
    public static class SecurePlayerPrefs
    {
        public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
        public static string GetString(string key) { return PlayerPrefs.GetString(key); }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
        public static int GetInt(string key) { return PlayerPrefs.GetInt(key); }
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
        public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
        public static void Save() { PlayerPrefs.Save(); }
    }
}
