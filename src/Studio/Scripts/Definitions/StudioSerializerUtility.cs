/*
 * Writes objects to a line-based text format and reads them back through reflection. The writer
 * emits an object block with the assembly-qualified type, then one line or nested block per field
 * that is public or marked StudioSerializable, non-null and not ignored. The reader walks the
 * lines and recurses once per nested object. It creates each instance from its Fullname line and
 * fills fields, lists, arrays and struct fields as their markers appear. SkipObject jumps past
 * blocks it cannot place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Studio.Scripts.Definitions
{
    public class StudioSerializerUtility
    {
        /// <summary>
        /// A primitive or string is wrapped in DummyContainer, so ToJson(5) gives an object line, a
        /// Fullname line naming the container type, field:Value:5 and endobject; null gives an
        /// empty string.
        /// </summary>
        public static string ToJson<T>(T obj, HashSet<string> fieldsToIgnore = null)
        {
            if (obj == null) return "";

            if (obj.GetType().IsPrimitive || obj is string)
            {
                return ToJsonInternal(new DummyContainer<T>(obj), fieldsToIgnore);
            }
            else
            {
                return ToJsonInternal(obj, fieldsToIgnore);
            }   

        }


        /// <summary>
        /// fieldsToIgnore only filters this object's own fields, because nested values are written
        /// with no ignore set.
        /// </summary>
        private static string ToJsonInternal<T>(T obj, HashSet<string> fieldsToIgnore = null)
        {
            StringBuilder builder = new StringBuilder();
            // NonPublic returns private fields declared on this type but not those of its base
            // classes, so base-class private fields are never written.
            System.Reflection.FieldInfo[] fields = obj.GetType()
                .GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);

            // Reached for list and array elements: an int element 5 becomes one simplefield line
            // with the Int32 type name and 5.
            if (obj.GetType().IsPrimitive || obj is string)
            {
                return $"simplefield:{obj.GetType().AssemblyQualifiedName}:{obj.ToString()}\n";
            }

            builder.Append("object\n");
            builder.Append("Fullname:").Append(obj.GetType().AssemblyQualifiedName).Append("\n");

            foreach (FieldInfo field in fields)
            {
                if (fieldsToIgnore != null)
                    if (fieldsToIgnore.Contains(field.Name))
                        continue;
                

                bool isSerializable = field.IsPublic ||
                                      field.GetCustomAttributes(typeof(StudioSerializable), true).Length > 0;


                if (!isSerializable)
                    continue;

                // Null fields are left out, so on reading they keep whatever value the constructor
                // gives them.
                if (field.GetValue(obj) == null)
                    continue;

                // Branch order matters: a string is a class but is caught as a plain field before
                // the class branch, and an enum is a value type but is excluded from the struct
                // branch.
                if (field.FieldType.IsArray || typeof(IList).IsAssignableFrom(field.FieldType))
                {
                    // Its an array/list of objects  
                    if (field.FieldType.IsArray)
                    {
                        // The count includes null elements, which are not written, so on reading
                        // the non-null elements fill the front of the array and the remaining
                        // slots keep their default. An int array of 1, 2, 3 gives array:name:3,
                        // three simplefield lines and endarray.
                        IEnumerable values = field.GetValue(obj) as IEnumerable;
                        var count = 0;
                        foreach (var value in values)
                        {
                            count++;
                        }

                        builder.Append("array:").Append(field.Name).Append(":").Append(count).Append("\n");
                    }
                    else // Its a list
                    {
                        // Lists carry no count because the reader adds elements one at a time.
                        builder.Append("list:").Append(field.Name).Append("\n");
                    }

                    // Each element goes through ToJsonInternal, so primitive elements become
                    // "simplefield" lines and objects become nested object blocks; null elements
                    // are left out.
                    foreach (var value in (IEnumerable) field.GetValue(obj))
                        if (value != null)
                            builder.Append(ToJsonInternal(value));

                    if (field.FieldType.IsArray)
                        builder.Append("endarray\n");
                    else
                        builder.Append("endlist\n");
                }
                else if (field.FieldType.IsValueType && !field.FieldType.IsEnum && !field.FieldType.IsPrimitive)
                {
                    // Its a struct
                    builder.Append("struct:").Append(field.Name).Append("\n");
                    // The struct line names the field to assign, and the nested block that follows
                    // records the value's runtime type.
                    builder.Append(ToJsonInternal(field.GetValue(obj)));
                    builder.Append("endstruct\n");
                }
                else if (field.FieldType.IsPrimitive || field.FieldType == typeof(string))
                {
                    // Its a field
                    builder.Append("field:").Append(field.Name).Append(":").Append(field.GetValue(obj)).Append("\n");
                }
                else if (field.FieldType.IsClass)
                {
                    // Its a class
                    builder.Append("struct:").Append(field.Name).Append("\n");
                    // Class fields reuse the struct marker, and since the runtime type is written,
                    // a field holding a subclass instance reads back as that subclass.
                    builder.Append(ToJsonInternal(field.GetValue(obj)));
                    builder.Append("endstruct\n");
                }
                else if (field.FieldType.IsEnum)
                {
                    // Enums are written as their underlying number; the reader's Enum.Parse accepts
                    // either a number or a name.
                    builder.Append("enum:").Append(field.Name).Append(":").Append(((Enum) field.GetValue(obj)).ToString("D")).Append("\n");
                }
            }

            builder.Append("endobject\n");

            return builder.ToString();
        }

        /// <summary>
        /// Checks only the framing. For object, Fullname:X, endobject and a final newline, the
        /// split gives four parts, so last moves to the third and the test passes. An empty string
        /// leaves last at -1 and fails. Because the loop runs to the start, last ends just before
        /// the first empty line anywhere.
        /// </summary>
        public static bool LooksLikeValidToMe(string json)
        {
            string[] parts = json.Split('\n');
            if (parts.Length == 0)
                return false;
            int last = parts.Length - 1;
            for (int index = parts.Length - 1; index >= 0; index--)
                if (string.IsNullOrEmpty(parts[index]))
                    last = index - 1;
            if (last < 1)
            {
                return false;
            }
            else
            {
                return parts[0].StartsWith("object") && parts[last].StartsWith("endobject");
            }
        }

        /// <summary>
        /// Mirrors ToJson by reading primitives and strings through a DummyContainer and returning
        /// its Value.
        /// </summary>
        public static T FromJSon<T>(string json)
        {
            if (typeof(T).IsPrimitive || typeof(T) == typeof(string))
            {
                return FromJSonInternal<DummyContainer<T>>(json).Value;
            }
            else
            {
                return FromJSonInternal<T>(json);
            }
        }

        private static T FromJSonInternal<T>(string json)
        {
            string[] lines = json.Split('\n');
            object result = null;
            // Parsing starts after the top-level object marker; when the Fullname type cannot be
            // resolved or does not fit T, result stays null.
            _ = FromJSon(lines, 1, true, typeof(T), out result);
            return (T) result;
        }

        private static int FromJSon(string[] lines, int i, bool master, out object result)
        {
            return FromJSon(lines, i, master, typeof(object), out result);
        }

        /// <summary>
        /// Reads one object block and returns the index of its endobject line, or lines.Length if
        /// none follows. The caller's loop then continues after that line. listRef, arrayRef and
        /// structField mark which open container receives the next nested value, and index is the
        /// next array slot.
        /// </summary>
        private static int FromJSon(string[] lines, int i, bool master, Type expectedType, out object result)
        {
            result = null;
            IList listRef = null;
            Type listElementType = typeof(object);
            Array arrayRef = null;
            FieldInfo structField = null;
            int index = 0;
            for (int i2 = i; i2 < lines.Length; i2++)
            {
                // Strips a trailing carriage return in place so text with Windows line endings
                // parses.
                if (lines[i2].EndsWith("\r"))
                    lines[i2] = lines[i2].Substring(0, lines[i2].Length - 1);
                // Splitting into at most three parts keeps any ':' inside the value.
                string[] split = lines[i2].Split(new[] { ':' }, 3);
                if (lines[i2].StartsWith("array:"))
                {
                    index = 0;
                    // Every field marker needs result to exist already, and the Fullname line the
                    // writer puts first creates it.
                    FieldInfo field2 = result.GetType()
                        .GetField(split[1], BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                    int arrayLength = int.Parse(split[2]);
                    if (field2 != null)
                    {
                        // The array takes its size from the written count and its element type
                        // from the field's declared type, and elements fill it from slot 0.
                        arrayRef = Array.CreateInstance(field2.FieldType.GetElementType(), arrayLength);
                        field2.SetValue(result, arrayRef);
                    }
                    else
                        Debug.LogError("json error: Can't find field for array " + split[1]);
                }
                else if (lines[i2].StartsWith("endarray"))
                {
                    arrayRef = null;
                }
                else if (lines[i2].StartsWith("list:"))
                {
                    FieldInfo field = result.GetType()
                        .GetField(split[1], BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                    if (field != null)
                    {
                        // Activator creates the field's declared type directly, so that type must
                        // be a concrete list with a parameterless constructor.
                        listRef = (IList) Activator.CreateInstance(field.FieldType);
                        // For a List of Foo this gives Foo, which becomes the expected type for
                        // nested objects.
                        listElementType = GetListElementType(field.FieldType);
                        field.SetValue(result, listRef);
                    }
                    else
                        Debug.LogError("json error: Can't find field for list " + split[1]);
                }
                else if (lines[i2].StartsWith("endlist"))
                    listRef = null;
                else if (lines[i2].StartsWith("struct:"))
                {
                    // Only remembers the target field; the nested object that follows is built and
                    // then assigned to it.
                    structField = result.GetType()
                        .GetField(split[1], BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                }
                else if (lines[i2].StartsWith("endstruct"))
                {
                    structField = null;
                }
                else if (lines[i2].StartsWith("field:"))
                {
                    try
                    {
                        FieldInfo field = result.GetType()
                            .GetField(split[1], BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                        if (field != null)
                        {
                            field.SetValue(result, GetValueFlexible(split[2], field.FieldType));
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors are logged and the line skipped, so one bad value does not stop
                        // the rest of the object.
                        Debug.LogError("Failed to parse: " + lines[i2] + "\n" + e.Message + "\n" + e.StackTrace);
                    }
                }
                else if (lines[i2].StartsWith("enum:"))
                {
                    try
                    {
                        FieldInfo field = result.GetType()
                            .GetField(split[1], BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                        if (field != null)
                        {
                            // The true argument makes name matching case-insensitive.
                            object value = Enum.Parse(field.FieldType, split[2], true);
                            field.SetValue(result, value);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Failed to parse: " + lines[i2] + "\n" + e.Message + "\n" + e.StackTrace);
                    }
                }   
                else if (lines[i2].StartsWith("simplefield:"))
                {
                    try
                    {
                        // Loose values are only accepted as elements of an open list or array;
                        // elsewhere they are logged and dropped.
                        Type fieldType = FindFlexibleType(split[1]);

                        if (fieldType != null && (fieldType.IsPrimitive || fieldType == typeof(string)))
                        {
                            object value = GetValueFlexible(split[2], fieldType);

                            if (listRef != null)
                            {
                                listRef.Add(value);
                            }
                            else if (arrayRef != null)
                            {
                                arrayRef.SetValue(value, index);
                                ++index;
                            }
                            else
                            {
                                Debug.LogError("json error: No list or array availble to add it : " +
                                               fieldType.FullName);
                            }
                        }
                        else
                            Debug.LogError("json error: Can't convert to type " + split[1]);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Failed to parse: " + lines[i2] + "\n" + e.Message + "\n" + e.StackTrace);
                    }
                }
                else if (lines[i2].StartsWith("object"))
                {
                    // The expected type comes from the open list first, then the array, then the
                    // struct field; a Fullname naming a subclass of it is accepted.
                    Type elementType = listRef != null ? listElementType
                        : arrayRef != null ? arrayRef.GetType().GetElementType()
                        : structField != null ? structField.FieldType
                        : null;
                    if (elementType == null)
                    {
                        Debug.LogError(
                            "json error: The sub object needs to be added in a list, array or struct, but non available.");
                        // Started just inside the block, SkipObject returns its endobject index,
                        // so continue resumes after it.
                        i2 = SkipObject(lines, i2 + 1);
                        continue;
                    }

                    object result1 = null;
                    // The recursive call returns the nested endobject index, and the loop's
                    // increment moves past it.
                    i2 = FromJSon(lines, i2 + 1, false, elementType, out result1);
                    if (result1 != null)
                    {
                        if (listRef != null)
                        {
                            listRef.Add(result1);
                        }
                        else if (arrayRef != null)
                        {
                            arrayRef.SetValue(result1, index);
                            ++index;
                        }
                        else if (structField != null)
                        {
                            structField.SetValue(result, result1);
                        }
                        else
                            Debug.LogError(
                                "json error: The sub object needs to be added in a list, array or struct, but non available.");
                    }
                    else
                        Debug.LogError("json error: Sub object is null.");
                }
                else if (lines[i2].StartsWith("Fullname:"))
                {
                    Type typeInCode = FindFlexibleType(lines[i2].Substring("Fullname:".Length));
                    if (typeInCode != null && expectedType.IsAssignableFrom(typeInCode))
                    {
                        // For a class, Activator needs a public parameterless constructor.
                        result = Activator.CreateInstance(typeInCode);
                    }
                    else
                    {
                        if (typeInCode != null)
                            Debug.LogError("json error: Type " + typeInCode.FullName + " does not match " +
                                           expectedType.FullName);
                        // Started on the Fullname line with one open object, SkipObject returns
                        // this block's own endobject index, so the caller moves on with no result.
                        return SkipObject(lines, i2);
                    }
                }
                else if (lines[i2].StartsWith("endobject"))
                    return i2;
            }

            return lines.Length;
        }

        /// <summary>
        /// A non-generic list such as ArrayList gives object.
        /// </summary>
        private static Type GetListElementType(Type listType)
        {
            foreach (Type iface in listType.GetInterfaces())
                if (iface.IsGenericType && iface.GetGenericTypeDefinition() == typeof(IList<>))
                    return iface.GetGenericArguments()[0];
            return typeof(object);
        }

        /// <summary>
        /// Each object marker adds one and each endobject removes one, and the index where the
        /// count reaches zero is returned. Since endobject does not start with object, the two
        /// checks never overlap.
        /// </summary>
        private static int SkipObject(string[] lines, int i, int openObjects = 1)
        {
            for (int i2 = i; i2 < lines.Length; i2++)
            {
                if (lines[i2].EndsWith("\r"))
                    lines[i2] = lines[i2].Substring(0, lines[i2].Length - 1);
                string[] split = lines[i2].Split(':');
                if (lines[i2].StartsWith("object"))
                {
                    openObjects++;
                }
                else if (lines[i2].StartsWith("endobject"))
                {
                    openObjects--;
                    if (openObjects == 0)
                        return i2;
                }
            }

            return lines.Length;
        }

        /// <summary>
        /// Tries the full assembly-qualified name, then only the part before the first comma, then
        /// a scan of all loaded assemblies for that full name, and returns null if all three fail.
        /// </summary>
        private static Type FindFlexibleType(string type)
        {
            string[] typeParts = type.Split(',');
            string basicType = typeParts[0];

            Type searchedType = Type.GetType(type);
            // Old save games may not have type
            if (searchedType == null)
            {
                searchedType = Type.GetType(basicType);
            }

            // Even then, game may have dlls loaded, but this here is not able to find them.
            if (searchedType == null)
            {
                // Try to find it via assemblies
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                foreach (Assembly ass in assemblies)
                {
                    foreach (Type t in ass.GetTypes())
                    {
                        if (t.FullName == basicType)
                        {
                            return t;
                        }      
                    }
                }
            }

            return searchedType;
        }


        /// <summary>
        /// Swaps a decimal comma for a point on floats and doubles and reads them in the invariant
        /// culture. Convert.ChangeType still uses the current culture for other types.
        /// </summary>
        private static object GetValueFlexible(string value, Type fieldType)
        {
            if (fieldType == typeof(float) || fieldType == typeof(double))
            {
                // For example 1,5 becomes 1.5 and parses as 1.5 whatever the current culture.
                value = value.Replace(',', '.');
                return Convert.ChangeType(value, fieldType, CultureInfo.InvariantCulture);
            }

            return Convert.ChangeType(value, fieldType);
        }
    }
}
