/*
 * Deserializes a successful JSON response into a typed list of items, reusing one
 * DataContractJsonSerializer per contract type through a static cache.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using Snippets.Storage;

/// <summary>
/// Коллекция параметров
/// </summary>
internal sealed class ItemsResponse<T> : ResponseBase
{
    private static readonly Dictionary<System.Type, DataContractJsonSerializer> Serializers = new Dictionary<System.Type, DataContractJsonSerializer>();

    private static DataContractJsonSerializer GetJsonSerializer(System.Type type)
    {
        DataContractJsonSerializer serializer;
        if (Serializers.TryGetValue(type, out serializer))
        {
            return serializer;
        }

        serializer = new DataContractJsonSerializer(type);

        Serializers.Add(type, serializer);

        return serializer;
    }


    private readonly List<T> _items;

    public ItemsResponse(Stream source)
    {
        // ResponseParser hands over the stream it has already read to find the content type, so
        // the stream is rewound before the full read.
        source.Position = 0;

        var serializer = GetJsonSerializer(typeof(OkResponseContract<T>));
        // A null deserialization result gives an empty list, so GetItems does not return null.
        var items = (OkResponseContract<T>)serializer.ReadObject(source);

        // Store items
        _items = items != null ? items.Items : new List<T>();
    }

    /// <summary>
    /// Элементы коллекции
    /// </summary>
    public List<T> GetItems()
    {
        return _items;
    }
}
