using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Integer values by key, kept in a file of Save_Data items under persistentDataPath so that they
/// outlive the program. A key never set reads 0.
/// </summary>
public static class Save_Load
{
    private static string Path_Save
    {
        get { return Path.Combine(Application.persistentDataPath, "Save_Data.xml"); }
    }

    public static void SetInt(string key, int value)
    {
        DataState state = Load();
        Save_Data item = state.items.Find(data => data.Key == key);

        if (item != null)
            item.Value = value.ToString();
        else
            state.AddItem(new Save_Data(key, value.ToString()));

        Directory.CreateDirectory(Application.persistentDataPath);
        using (FileStream stream = File.Create(Path_Save))
            new XmlSerializer(typeof(DataState)).Serialize(stream, state);
    }

    public static int GetInt(string key)
    {
        Save_Data item = Load().items.Find(data => data.Key == key);

        return item == null ? 0 : int.Parse(item.Value);
    }

    private static DataState Load()
    {
        if (!File.Exists(Path_Save))
            return new DataState();

        using (FileStream stream = File.OpenRead(Path_Save))
            return (DataState)new XmlSerializer(typeof(DataState)).Deserialize(stream);
    }
}
