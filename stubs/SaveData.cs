// Stand-in for the SaveData asset (a Unity key/value save file that can't be had here): a small working replacement
// with only the calls the project makes. Pairs of the types the game saves round-trip through a plain XML file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

public class SaveData
{
    readonly Dictionary<string, object> values = new Dictionary<string, object>();

    public object this[string key]
    {
        get => values[key];
        set => values[key] = value;
    }

    public bool TryGetValue<T>(string key, out T value)
    {
        value = default(T);
        if (!values.TryGetValue(key, out object stored)) return false;
        if (stored is T t) value = t;
        else if (typeof(T).IsEnum) value = (T)Enum.ToObject(typeof(T), Convert.ToInt32(stored));
        else value = (T)Convert.ChangeType(stored, typeof(T), CultureInfo.InvariantCulture);
        return true;
    }

    public void Save(string path)
    {
        XElement root = new XElement("SaveData");
        foreach (var pair in values)
        {
            object v = pair.Value;
            string type = v is Enum ? "int" : v is DateTime ? "date" : v is bool ? "bool" : v is string ? "string" : v is float ? "float" : "int";
            string text = v is Enum ? Convert.ToInt32(v).ToString(CultureInfo.InvariantCulture)
                : v is DateTime d ? d.ToString("o", CultureInfo.InvariantCulture)
                : Convert.ToString(v, CultureInfo.InvariantCulture);
            root.Add(new XElement("item", new XAttribute("key", pair.Key), new XAttribute("type", type), text));
        }
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)));
        root.Save(path);
    }

    /// <summary>The saved pairs, or null for a file that can't be read.</summary>
    public static SaveData Load(string path)
    {
        try
        {
            SaveData sd = new SaveData();
            foreach (XElement item in XElement.Load(path).Elements("item"))
            {
                string text = item.Value;
                switch ((string)item.Attribute("type"))
                {
                    case "date": sd[(string)item.Attribute("key")] = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind); break;
                    case "bool": sd[(string)item.Attribute("key")] = bool.Parse(text); break;
                    case "string": sd[(string)item.Attribute("key")] = text; break;
                    case "float": sd[(string)item.Attribute("key")] = float.Parse(text, CultureInfo.InvariantCulture); break;
                    default: sd[(string)item.Attribute("key")] = int.Parse(text, CultureInfo.InvariantCulture); break;
                }
            }
            return sd;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
