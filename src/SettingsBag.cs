/*
 * Holds a string-keyed bag of objects that serializes itself through ISerializable. Each entry is
 * written as a named value, and the dictionary is rebuilt from those values on deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable]
public sealed class SettingsBag : ISerializable
{
    private readonly Dictionary<string, object> values;

    public SettingsBag()
    {
        values = new Dictionary<string, object>();
    }

    /// <summary>
    /// Deserialization path: every name/value pair in the info is copied into a new dictionary.
    /// </summary>
    protected SettingsBag(SerializationInfo info, StreamingContext context)
    {
        values = new Dictionary<string, object>();

        SerializationEntry entry;
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext()) {
            entry = enumerator.Current;

            values.Add(entry.Name, entry.Value);
        }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        foreach (KeyValuePair<string, object> pair in values) {
            info.AddValue(pair.Key, pair.Value);
        }
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, so changes made by callers are what GetObjectData
    /// later writes.
    /// </summary>
    public IDictionary<string, object> GetValues()
    {
        return values;
    }
}
