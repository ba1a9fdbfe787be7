using UnityEngine;

public static class Config
{
    public static string cfgName = "config";
    public static JSONObject cfg;

    public static JSONObject loadCfgFile(string cfgName)
    {
        Debug.Log("call loadCfgFile: " + cfgName);
        JSONObject loadCfg = null;
        // A missing or empty name, or a missing resource, gives an empty JSON object, so later
        // lookups get null fields.
        string txt = "{}";
        if (cfgName != null && cfgName != string.Empty)
        {
            object obj = Resources.Load(cfgName, typeof(TextAsset));
            TextAsset txt1 = (TextAsset)obj;
            if (txt1 != null)
            {
                txt = txt1.text;
            }
        }
        loadCfg = new JSONObject(txt);
        return loadCfg;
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
        // Throws if the key is absent, because GetField returns null.
        return cfg.GetField(key).str;
    }

    /// <summary>
    /// Expects "(x, y, z)" or "x,y,z".
    /// </summary>
    public static Vector3 parseStringToVector3(string s)
    {
        s = s.Replace("(", string.Empty).Replace(")", string.Empty).Replace(" ", string.Empty);
        string[] mas = s.Split(new char[] { ',' });
        Vector3 v3 = new Vector3(
            float.Parse(mas[0], System.Globalization.CultureInfo.InvariantCulture),
            float.Parse(mas[1], System.Globalization.CultureInfo.InvariantCulture),
            float.Parse(mas[2], System.Globalization.CultureInfo.InvariantCulture));
        return v3;
    }
}
