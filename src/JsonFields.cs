/*
 * Converts between typed objects and the loose trees a MiniJSON-style parser gives:
 * Dictionary<string, object> for objects, List<object> for arrays, and plain values for the rest.
 * Read picks a conversion from the target type and recurses into array elements, dictionary values
 * and list items. For any other type it calls Fill, which reads each member that Members yields.
 * Write walks the same member set, and WriteValue turns each value back into strings, lists and
 * dictionaries. Because Members decides what both directions see, a member it skips is neither
 * read nor written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;

/// <summary>
/// Fills public fields and get/set properties from MiniJSON data and writes them back. Members
/// marked XmlIgnore or NonSerialized are skipped; missing keys leave the member's default.
/// </summary>
public static class JsonFields
{
    public static T Read<T>(object json) where T : new()
    {
        return (T)Read(typeof(T), json);
    }

    public static object Read(Type type, object json)
    {
        // A JSON null gives a fresh default instance for value types, for example 0 for int, and
        // null for reference types.
        if (json == null)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
        // A target of object takes the parsed value as it is, with no conversion.
        if (type == typeof(object))
        {
            return json;
        }
        // Nullable targets are read as their underlying type, and the boxed result can be assigned
        // to the Nullable member.
        type = Nullable.GetUnderlyingType(type) ?? type;
        if (type.IsEnum)
        {
            // Enums accept either a member name or a number; Convert.ToInt64 takes the long or
            // double the parser produced.
            return json is string ? Enum.Parse(type, (string)json) : Enum.ToObject(type, Convert.ToInt64(json));
        }
        if (type == typeof(DateTime))
        {
            // RoundtripKind keeps the Kind written in the string, matching the "o" format that
            // WriteValue emits.
            return DateTime.Parse((string)json, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
        if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal))
        {
            // Narrows or widens parsed numbers, for example a long 5 to an int 5, and the
            // invariant culture keeps string conversions independent of the device locale.
            return Convert.ChangeType(json, type, CultureInfo.InvariantCulture);
        }
        if (type.IsArray)
        {
            // Arrays expect a List<object>; each element is read recursively into the array's
            // element type.
            var items = (List<object>)json;
            var array = Array.CreateInstance(type.GetElementType(), items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                array.SetValue(Read(type.GetElementType(), items[i]), i);
            }
            return array;
        }

        // Every remaining type needs a public parameterless constructor for
        // Activator.CreateInstance.
        var obj = Activator.CreateInstance(type);
        if (obj is IDictionary)
        {
            var dict = (IDictionary)obj;
            foreach (var kvp in (Dictionary<string, object>)json)
            {
                // Keys are copied as strings, and values are read as the second generic argument,
                // for example int for Dictionary<string, int>.
                dict[kvp.Key] = Read(type.GetGenericArguments()[1], kvp.Value);
            }
        }
        else if (obj is IList)
        {
            // List<T> or a class derived from it; the indexer gives the item type.
            var list = (IList)obj;
            foreach (var item in (List<object>)json)
            {
                list.Add(Read(type.GetProperty("Item").PropertyType, item));
            }
        }
        else
        {
            // Any other type is treated as a JSON object and filled member by member.
            Fill(obj, json);
        }
        return obj;
    }

    /// <summary>Fills an existing object from a JSON object (for classes built from a Stream).</summary>
    public static void Fill(object target, object json)
    {
        // Only keys present in the data are applied, so a missing key leaves the value the
        // constructor or earlier code set; extra keys are ignored.
        var data = (Dictionary<string, object>)json;
        foreach (var member in Members(target.GetType()))
        {
            object value;
            if (!data.TryGetValue(member.Name, out value))
            {
                continue;
            }

            var field = member as FieldInfo;
            if (field != null)
            {
                // Each value goes through Read, so a nested object is built fresh instead of being
                // merged into the member's current value.
                field.SetValue(target, Read(field.FieldType, value));
            }
            else
            {
                var property = (PropertyInfo)member;
                property.SetValue(target, Read(property.PropertyType, value));
            }
        }
    }

    public static Dictionary<string, object> Write(object obj)
    {
        // Every member that Members yields is written, and a null member becomes a null entry.
        var data = new Dictionary<string, object>();
        foreach (var member in Members(obj.GetType()))
        {
            var field = member as FieldInfo;
            data[member.Name] = WriteValue(field != null ? field.GetValue(obj) : ((PropertyInfo)member).GetValue(obj));
        }
        return data;
    }

    static object WriteValue(object value)
    {
        if (value is DateTime)
        {
            // The round-trip "o" format is what Read's DateTime branch parses back.
            return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
        }
        if (value is Enum)
        {
            // Enums are written by name, which Read accepts as well as numbers.
            return value.ToString();
        }
        if (value == null || value is string || value.GetType().IsPrimitive || value is decimal)
        {
            return value;
        }
        // This is checked before IEnumerable because dictionaries are also enumerable; each key is
        // cast to string.
        if (value is IDictionary)
        {
            var dict = new Dictionary<string, object>();
            foreach (DictionaryEntry entry in (IDictionary)value)
            {
                dict[(string)entry.Key] = WriteValue(entry.Value);
            }
            return dict;
        }
        // Strings were returned above, so they never reach this branch as character sequences.
        if (value is IEnumerable)
        {
            var list = new List<object>();
            foreach (var item in (IEnumerable)value)
            {
                list.Add(WriteValue(item));
            }
            return list;
        }
        // Anything else is written as an object of its members by recursing through Write.
        return Write(value);
    }

    static IEnumerable<MemberInfo> Members(Type type)
    {
        // Only public instance fields and properties are considered; static and non-public members
        // never take part.
        foreach (var member in type.GetMembers(BindingFlags.Public | BindingFlags.Instance))
        {
            if (member.IsDefined(typeof(XmlIgnoreAttribute), true) || member.IsDefined(typeof(NonSerializedAttribute), true))
            {
                continue;
            }

            var property = member as PropertyInfo;
            // A property needs a public getter, a public setter and no index parameters, so
            // read-only properties and indexers such as List's Item are left out.
            if (member is FieldInfo ||
                (property != null && property.GetGetMethod() != null && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0))
            {
                yield return member;
            }
        }
    }
}
