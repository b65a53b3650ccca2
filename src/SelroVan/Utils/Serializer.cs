/*
 * Converts objects with [Data] fields into byte-keyed dictionaries and back, fills such objects
 * from table rows, and stores the dictionaries in a tagged binary format. GetFields reflects each
 * type once and caches its [Data] fields in code order. ToData and FromData walk that list,
 * calling SerializeValue and DeserializeValue for each value, and Save and Load pass the resulting
 * dictionary through WriteValue and ReadValue. For a nested dictionary, DeserializeValue picks the
 * concrete class through ResolveType, which compares the data with newly made instances of each
 * subclass. Both caches are static and shared across threads under locks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using SelroVan.GameData;

namespace SelroVan.Utils
{
    /// <summary>
    /// Moves the [Data] fields of an object to and from the Dictionary&lt;byte, object&gt; that
    /// operations, responses and events travel in (keyed by each field's code), a table row
    /// (ValuesMap, keyed by each field's name) and a binary stream.
    /// Values travel as: primitives, strings and enums (as their number) as they are; arrays and
    /// lists of primitives or strings as typed arrays; other arrays and lists as object[]; nested
    /// [SendableClass] objects as Dictionary&lt;byte, object&gt;; dictionaries as
    /// Dictionary&lt;object, object&gt;. An optional field holding null is left out, and a missing
    /// optional field keeps its current value when read (so older data still reads).
    /// </summary>
    public static class Serializer
    {
        /// <summary>
        /// Pairs a field's reflection info with its [Data] attribute, so the attribute is read only
        /// once per type.
        /// </summary>
        private class Field
        {
            public FieldInfo info;
            public DataAttribute data;
        }

        /// <summary>
        /// Per-type field lists, filled on first use and never cleared.
        /// </summary>
        private static readonly Dictionary<Type, Field[]> _fields = new Dictionary<Type, Field[]>();
        /// <summary>
        /// For each base type, every concrete subclass paired with the ToData of a new instance of
        /// it; ResolveType compares incoming data against these.
        /// </summary>
        private static readonly Dictionary<Type, List<KeyValuePair<Type, Dictionary<byte, object>>>> _subtypes =
            new Dictionary<Type, List<KeyValuePair<Type, Dictionary<byte, object>>>>();

        /// <summary>
        /// Walks the type and each base class, taking every level's declared fields so that private
        /// base fields are included, then sorts by code. OrderBy is stable, so fields with equal
        /// codes keep derived-first order. The lock covers the reflection too, so only one thread
        /// builds a type's list.
        /// </summary>
        private static Field[] GetFields(Type type)
        {
            lock (_fields)
            {
                Field[] result;
                if (_fields.TryGetValue(type, out result))
                    return result;
                var list = new List<Field>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attr = f.GetCustomAttribute<DataAttribute>();
                        if (attr != null)
                            list.Add(new Field {info = f, data = attr});
                    }
                }
                result = list.OrderBy(f => f.data.code).ToArray();
                _fields[type] = result;
                return result;
            }
        }

        // ---- table rows ---- //

        /// <summary>
        /// Fills the fields from a row by their [Data(name)]. A column missing from the row throws
        /// unless the field is optional; an empty cell leaves the field as it is.
        /// </summary>
        public static void SetData(object target, ValuesMap map)
        {
            foreach (Field field in GetFields(target.GetType()))
            {
                // A field with no column name takes part only in the byte-keyed data.
                if (field.data.name == null)
                    continue;
                object value;
                if (!map.TryGetValue(field.data.name, out value))
                {
                    if (field.data.isOptional)
                        continue;
                    throw new Exception("Column '" + field.data.name + "' is missing for " + target.GetType().Name);
                }
                if (value != null)
                    field.info.SetValue(target, ConvertCell(field.info.FieldType, value));
            }
        }

        /// <summary>
        /// A cell value for a field type; a text cell for an array holds its items separated by ','.
        /// </summary>
        private static object ConvertCell(Type type, object value)
        {
            if (type.IsInstanceOfType(value))
                return value;
            // A text cell such as "1, 2,3" splits into three items. Each item is trimmed, parsed
            // by ValuesMap.ParseCell and converted to the element type. A value that is not text
            // becomes a one-item array.
            if (type.IsArray)
            {
                string[] items = value is string ? ((string) value).Split(',') : new[] {Convert.ToString(value, CultureInfo.InvariantCulture)};
                Type elementType = type.GetElementType();
                Array array = Array.CreateInstance(elementType, items.Length);
                for (int i = 0; i < items.Length; i++)
                    array.SetValue(ConvertCell(elementType, ValuesMap.ParseCell(items[i].Trim())), i);
                return array;
            }
            // Enum text is matched by name, ignoring case; a number is matched by value.
            if (type.IsEnum)
                return value is string ? Enum.Parse(type, (string) value, true) : Enum.ToObject(type, value);
            if (type == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            // Everything else goes through Convert.ChangeType with the invariant culture, so a
            // value that can't convert throws.
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        // ---- parameters ---- //

        public static Dictionary<byte, object> ToData(object source)
        {
            var result = new Dictionary<byte, object>();
            foreach (Field field in GetFields(source.GetType()))
            {
                object value = field.info.GetValue(source);
                // Only optional fields skip null. A required field holding null is still stored as
                // null under its code.
                if (field.data.isOptional && value == null)
                    continue;
                result[field.data.code] = SerializeValue(value);
            }
            return result;
        }

        /// <summary>
        /// Sets the fields of target from data. A missing code throws unless the field is optional.
        /// </summary>
        public static void FromData(Dictionary<byte, object> data, object target)
        {
            // Fields from base classes are read too. Codes in data that no field claims are
            // ignored.
            foreach (Field field in GetFields(target.GetType()))
            {
                object value;
                if (!data.TryGetValue(field.data.code, out value))
                {
                    if (field.data.isOptional)
                        continue;
                    throw new Exception("Code " + field.data.code + " (" + field.info.Name + ") is missing for " + target.GetType().Name);
                }
                // A stored null on a value-type field becomes that type's default.
                field.info.SetValue(target, DeserializeValue(field.info.FieldType, value));
            }
        }

        private static bool IsPlain(Type type)
        {
            // Types that travel unchanged. Enums are not listed here; SerializeValue turns them
            // into numbers.
            return type.IsPrimitive || type == typeof(string) || type == typeof(decimal);
        }

        private static object SerializeValue(object value)
        {
            if (value == null)
                return null;
            Type type = value.GetType();
            if (IsPlain(type))
                return value;
            // An enum becomes its underlying number: an int-based enum value is sent as an int,
            // and a byte-based one as a byte.
            if (type.IsEnum)
                return Convert.ChangeType(value, Enum.GetUnderlyingType(type));
            var dictionary = value as IDictionary;
            if (dictionary != null)
            {
                // Keys and values are both converted, so enum keys also travel as numbers.
                var result = new Dictionary<object, object>();
                foreach (DictionaryEntry entry in dictionary)
                    result[SerializeValue(entry.Key)] = SerializeValue(entry.Value);
                return result;
            }
            var list = value as IList;
            if (list != null)
            {
                // The element type decides the array's type: List<int> becomes int[], while a list
                // of sendable classes becomes object[] of dictionaries.
                Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                Array array = Array.CreateInstance(IsPlain(elementType) ? elementType : typeof(object), list.Count);
                for (int i = 0; i < list.Count; i++)
                    array.SetValue(SerializeValue(list[i]), i);
                return array;
            }
            // The attribute check includes inherited attributes, so a subclass of a sendable class
            // also qualifies.
            if (type.GetCustomAttribute<SendableClassAttribute>(true) == null)
                throw new ArgumentException(type.Name + " is not a [SendableClass]");
            return ToData(value);
        }

        /// <summary>
        /// Rebuilds a value of the given type. For a class given as Dictionary&lt;byte, object&gt;, the
        /// most derived class with a parameterless constructor whose new instance matches the data
        /// in the fields the given type declares is created (so an AbstractEvent comes back as the
        /// event its id names).
        /// </summary>
        public static object DeserializeValue(Type type, object value)
        {
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsEnum)
                return Enum.ToObject(type, value);
            // Plain values, and arrays of plain values, that already have the field's type pass
            // through. An int sent for a long field falls through to Convert.ChangeType at the
            // end.
            if (type.IsInstanceOfType(value) && (IsPlain(type) || (type.IsArray && IsPlain(type.GetElementType()))))
                return value;
            var data = value as Dictionary<byte, object>;
            if (data != null)
            {
                // A card action is made by its factory, which gives the action type its class and settings.
                object result = typeof(Actions.Action).IsAssignableFrom(type)
                    ? Actions.ActionFactory.Create((CardData.ActionType) Enum.ToObject(typeof(CardData.ActionType), data[0]), null)
                    : Activator.CreateInstance(ResolveType(type, data), true);
                // FromData then sets every [Data] field of the new object from the same data,
                // overriding what the factory or constructor set.
                FromData(data, result);
                return result;
            }
            // Arrays and lists are rebuilt item by item, so an object[] from the wire becomes a
            // typed array or list of the field's element type.
            if (type.IsArray)
            {
                var items = (IList) value;
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                    array.SetValue(DeserializeValue(type.GetElementType(), items[i]), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList) Activator.CreateInstance(type);
                foreach (object item in (IList) value)
                    list.Add(DeserializeValue(type.GetGenericArguments()[0], item));
                return list;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var dictionary = (IDictionary) Activator.CreateInstance(type);
                Type[] args = type.GetGenericArguments();
                foreach (DictionaryEntry entry in (IDictionary) value)
                    dictionary[DeserializeValue(args[0], entry.Key)] = DeserializeValue(args[1], entry.Value);
                return dictionary;
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// For a sendable type, every concrete subclass in the same assembly with a public
        /// parameterless constructor is created once, and its ToData is cached. A subclass matches
        /// when every required field the given type declares, and the data holds, equals the
        /// subclass's default for that code. The deepest match wins, the first one found wins a
        /// tie, and the given type itself is used when nothing matches. Example: with a required
        /// field at code 0 that two subclasses set to 1 and 2, data holding 2 at code 0 resolves to
        /// the second.
        /// </summary>
        private static Type ResolveType(Type type, Dictionary<byte, object> data)
        {
            List<KeyValuePair<Type, Dictionary<byte, object>>> subtypes;
            lock (_subtypes)
            {
                if (!_subtypes.TryGetValue(type, out subtypes))
                {
                    // Only sendable classes are looked up among their subclasses.
                    subtypes = new List<KeyValuePair<Type, Dictionary<byte, object>>>();
                    foreach (Type t in type.GetCustomAttribute<SendableClassAttribute>(true) != null ? type.Assembly.GetTypes() : Type.EmptyTypes)
                    {
                        if (t == type || !type.IsAssignableFrom(t) || t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null)
                            continue;
                        try
                        {
                            // The instance is made only to read its default field values.
                            subtypes.Add(new KeyValuePair<Type, Dictionary<byte, object>>(t, ToData(Activator.CreateInstance(t))));
                        }
                        catch (Exception e)
                        {
                            // A class that can't be made without its context is never picked.
                            Log.Debug("Serializer skips " + t.Name + ": " + e.Message);
                        }
                    }
                    _subtypes[type] = subtypes;
                }
            }
            Type best = type;
            int bestDepth = -1;
            foreach (var subtype in subtypes)
            {
                bool matches = GetFields(type).All(f => f.data.isOptional || !data.ContainsKey(f.data.code)
                                                        || (subtype.Value.TryGetValue(f.data.code, out object v) && Equals(v, data[f.data.code])));
                int depth = Depth(subtype.Key);
                if (matches && depth > bestDepth)
                {
                    best = subtype.Key;
                    bestDepth = depth;
                }
            }
            return best;
        }

        private static int Depth(Type type)
        {
            // Counts the type and all its ancestors: object gives 1 and a direct subclass of
            // object gives 2.
            int depth = 0;
            for (; type != null; type = type.BaseType)
                depth++;
            return depth;
        }

        // ---- binary ---- //

        public static void Save(object source, BinaryWriter writer)
        {
            // Saves go through the same dictionary form as messages, so Load applies the same
            // rules for missing and optional fields.
            WriteValue(writer, ToData(source));
        }

        public static void Load(object target, BinaryReader reader)
        {
            FromData((Dictionary<byte, object>) ReadValue(reader), target);
        }

        /// <summary>
        /// The byte written before each value. The first nine entries are the indices into
        /// _tagTypes, so their order must match that array.
        /// </summary>
        private enum Tag : byte
        {
            Null, Bool, Byte, Short, Int, Long, Float, Double, String, Array, Parameters, Dictionary
        }

        /// <summary>
        /// Index 0 holds null, so a match is always above 0; as an array's element tag, 0 means
        /// object.
        /// </summary>
        private static readonly Type[] _tagTypes =
            {null, typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(string)};

        private static void WriteValue(BinaryWriter writer, object value)
        {
            if (value == null)
            {
                writer.Write((byte) Tag.Null);
                return;
            }
            // Only exact runtime types match. A tag above 0 means a listed primitive or string;
            // every other type goes on to the container checks.
            int tag = Array.IndexOf(_tagTypes, value.GetType());
            if (tag > 0)
            {
                writer.Write((byte) tag);
                switch ((Tag) tag)
                {
                    case Tag.Bool: writer.Write((bool) value); break;
                    case Tag.Byte: writer.Write((byte) value); break;
                    case Tag.Short: writer.Write((short) value); break;
                    case Tag.Int: writer.Write((int) value); break;
                    case Tag.Long: writer.Write((long) value); break;
                    case Tag.Float: writer.Write((float) value); break;
                    case Tag.Double: writer.Write((double) value); break;
                    default: writer.Write((string) value); break;
                }
                return;
            }
            var parameters = value as Dictionary<byte, object>;
            if (parameters != null)
            {
                writer.Write((byte) Tag.Parameters);
                // The entry count is written as an int, then each key as a single byte followed by
                // its tagged value.
                writer.Write(parameters.Count);
                foreach (var pair in parameters)
                {
                    writer.Write(pair.Key);
                    WriteValue(writer, pair.Value);
                }
                return;
            }
            var dictionary = value as Dictionary<object, object>;
            if (dictionary != null)
            {
                writer.Write((byte) Tag.Dictionary);
                writer.Write(dictionary.Count);
                foreach (var pair in dictionary)
                {
                    WriteValue(writer, pair.Key);
                    WriteValue(writer, pair.Value);
                }
                return;
            }
            var array = value as Array;
            if (array == null)
                throw new ArgumentException("Can't write " + value.GetType().Name);
            Type elementType = array.GetType().GetElementType();
            writer.Write((byte) Tag.Array);
            // object[] is written with element tag 0, and a typed array of a listed type with that
            // type's tag, so int[] gets 4. Each item still carries its own tag.
            writer.Write((byte) (elementType == typeof(object) ? 0 : Array.IndexOf(_tagTypes, elementType)));
            writer.Write(array.Length);
            foreach (object item in array)
                WriteValue(writer, item);
        }

        private static object ReadValue(BinaryReader reader)
        {
            // Reads back exactly what WriteValue wrote, tag first.
            var tag = (Tag) reader.ReadByte();
            switch (tag)
            {
                case Tag.Null: return null;
                case Tag.Bool: return reader.ReadBoolean();
                case Tag.Byte: return reader.ReadByte();
                case Tag.Short: return reader.ReadInt16();
                case Tag.Int: return reader.ReadInt32();
                case Tag.Long: return reader.ReadInt64();
                case Tag.Float: return reader.ReadSingle();
                case Tag.Double: return reader.ReadDouble();
                case Tag.String: return reader.ReadString();
                case Tag.Parameters:
                {
                    int count = reader.ReadInt32();
                    var result = new Dictionary<byte, object>(count);
                    for (int i = 0; i < count; i++)
                    {
                        byte key = reader.ReadByte();
                        result[key] = ReadValue(reader);
                    }
                    return result;
                }
                case Tag.Dictionary:
                {
                    int count = reader.ReadInt32();
                    var result = new Dictionary<object, object>(count);
                    for (int i = 0; i < count; i++)
                    {
                        object key = ReadValue(reader);
                        result[key] = ReadValue(reader);
                    }
                    return result;
                }
                case Tag.Array:
                {
                    byte elementTag = reader.ReadByte();
                    // The element tag rebuilds the same array type, so int[] comes back as int[]
                    // and object[] as object[]; DeserializeValue passes the plain arrays through
                    // unchanged.
                    Array result = Array.CreateInstance(elementTag == 0 ? typeof(object) : _tagTypes[elementTag], reader.ReadInt32());
                    for (int i = 0; i < result.Length; i++)
                        result.SetValue(ReadValue(reader), i);
                    return result;
                }
                default:
                    // A byte outside the known tags means the stream is not in this format or is
                    // out of step, so reading stops with an exception.
                    throw new Exception("Unknown value tag " + tag);
            }
        }
    }
}
