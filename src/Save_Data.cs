/*
 * Holds string key-value pairs and collects them in a list, both marked serializable.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Save_Data
{

    public string Key { get; set; }
    public string Value { get; set; }

    public Save_Data() { }

    public Save_Data(string key, string value) {
        Key = key;
        Value = value;
    }
}

[System.Serializable]
public class DataState
{

    public List<Save_Data> items = new List<Save_Data>();

    public DataState () { }

    /// <summary>
    /// Appends in insertion order without checking for duplicate keys or null.
    /// </summary>
    public void AddItem(Save_Data item) {
        this.items.Add(item);
    }

}
