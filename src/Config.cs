/*
 * Holds the game's local JSON settings, read from a Resources text asset, for lookup by key. load
 * parses the asset named cfgName into cfg, and getJSON and get read fields from it, so load must
 * run first. A missing name or asset gives an empty object rather than an error.
 */
using UnityEngine;

public static class Config
{
    public static string cfgName = "config";
    public static JSONObject cfg;

    public static JSONObject loadCfgFile(string cfgName)
    {
        Debug.Log("call loadCfgFile: " + cfgName);
        string txt = "{}";
        if (cfgName != null && cfgName != string.Empty)
        {
            TextAsset asset = (TextAsset)Resources.Load(cfgName, typeof(TextAsset));
            if (asset != null)
            {
                txt = asset.text;
            }
        }
        return new JSONObject(txt);
    }

    public static void load()
    {
        Debug.Log("call load: " + cfgName);
        cfg = loadCfgFile(cfgName);
    }

    public static JSONObject getJSON(string key)
    {
        return cfg.GetField(key);
    }

    public static string get(string key)
    {
        return cfg.GetField(key).str;
    }

    /// <summary>
    /// Expects "(x, y, z)" or "x,y,z".
    /// </summary>
    public static Vector3 parseStringToVector3(string s)
    {
        // For example, "(1, 2.5, 3)" becomes "1,2.5,3" and then Vector3(1, 2.5, 3). The invariant
        // culture keeps '.' as the decimal mark whatever the device locale.
        s = s.Replace("(", string.Empty).Replace(")", string.Empty).Replace(" ", string.Empty);
        string[] mas = s.Split(new char[] { ',' });
        return new Vector3(
            float.Parse(mas[0], System.Globalization.CultureInfo.InvariantCulture),
            float.Parse(mas[1], System.Globalization.CultureInfo.InvariantCulture),
            float.Parse(mas[2], System.Globalization.CultureInfo.InvariantCulture));
    }
}
