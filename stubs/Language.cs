// Stand-in for the localisation plugin (Language): Get(key) gives the text under key in the
// strings table Resources/Strings.txt (KEY=text lines); a missing key comes back as it is.
using System.Collections.Generic;
using UnityEngine;

public static class Language
{
    static Dictionary<string, string> table;

    public static string Get(string key)
    {
        if (table == null) {
            table = new Dictionary<string, string>();
            TextAsset strings = Resources.Load("Strings") as TextAsset;
            foreach (string line in strings == null ? new string[0] : strings.text.Split('\n')) {
                int equals = line.IndexOf('=');
                if (equals > 0)
                    table[line.Substring(0, equals)] = line.Substring(equals + 1).TrimEnd('\r');
            }
        }
        string text;
        return table.TryGetValue(key, out text) ? text : key;
    }
}
