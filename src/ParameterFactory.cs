using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// Builds the parameters of an upload: the item's id under the name the url placeholder step looks
/// for, the item's fields or field edits, and the time of the local change. Every call gives a new
/// list, because the lists are encoded in place later.
/// </summary>
internal static class ParameterFactory
{
    private const string TimestampName = "Timestamp";
    private const string DateModifiedName = "DateModified";

    public static List<RequestParameter> Create(LabelContract label, DateTime timestamp)
    {
        return FromContract(label, label.Key, timestamp);
    }

    public static List<RequestParameter> Create(SnippetContract snippet, DateTime timestamp)
    {
        return FromContract(snippet, snippet.Key, timestamp);
    }

    public static List<RequestParameter> Create(SidebarItemContract sidebarItem, DateTime timestamp)
    {
        return FromContract(sidebarItem, sidebarItem.Key, timestamp);
    }

    /// <summary>
    /// The contract type tells the kind of item; the edits already carry its field names.
    /// </summary>
    public static List<RequestParameter> Create(Type contractType, string id, FieldEditActionContainer edits, DateTime timestamp)
    {
        List<RequestParameter> parameters = Create(id, timestamp);
        foreach (FieldEditAction action in edits.Actions)
        {
            parameters.Add(new RequestParameter(action.Field, Format(action.Value)));
            if (action.Date.HasValue)
            {
                parameters.Add(new RequestParameter(DateModifiedName, Format(action.Date.Value)));
            }
        }
        return parameters;
    }

    public static List<RequestParameter> Create(string id, DateTime timestamp)
    {
        List<RequestParameter> parameters = new List<RequestParameter>();
        parameters.Add(new RequestParameter(StringResources.GetString(-1183893804), id));
        parameters.Add(new RequestParameter(TimestampName, Format(timestamp)));
        return parameters;
    }

    private static List<RequestParameter> FromContract(object contract, string id, DateTime timestamp)
    {
        List<RequestParameter> parameters = Create(id, timestamp);
        foreach (PropertyInfo field in contract.GetType().GetProperties())
        {
            if (field.Name != "Key")
            {
                parameters.Add(new RequestParameter(field.Name, Format(field.GetValue(contract, null))));
            }
        }
        return parameters;
    }

    /// <summary>
    /// Dates go as Unix time and key lists joined by commas; null gives empty text.
    /// </summary>
    private static string Format(object value)
    {
        if (value is DateTime)
        {
            return TimeStamper.ToUnixTime((DateTime)value).ToString(CultureInfo.InvariantCulture);
        }
        if (value is string[])
        {
            return string.Join(",", (string[])value);
        }
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
