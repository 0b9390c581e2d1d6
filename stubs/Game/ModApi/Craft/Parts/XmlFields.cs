// Stand-in for the game's API assembly (ModApi): reads and writes a data object's serialized fields as XML attributes.
namespace ModApi.Craft.Parts
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    using UnityEngine;

    /// <summary>
    /// Maps the serialized fields of a data object (public, or private with [SerializeField]) of simple types to
    /// XML attributes, from the most basic type down: "_maxThrust" is written as "maxThrust".
    /// Vectors are written as "x,y,z".
    /// </summary>
    internal static class XmlFields
    {
        public static IEnumerable<FieldInfo> Get(Type type)
        {
            var types = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                types.Insert(0, t);
            }

            return types
                .SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSimple(f.FieldType));
        }

        public static string AttributeName(FieldInfo field)
        {
            string name = field.Name.TrimStart('_');
            return char.ToLowerInvariant(name[0]) + name.Substring(1);
        }

        public static void Load(object target, XElement xml)
        {
            foreach (FieldInfo field in Get(target.GetType()))
            {
                var attribute = xml.Attribute(AttributeName(field));
                if (attribute != null)
                {
                    field.SetValue(target, Parse(attribute.Value, field.FieldType));
                }
            }
        }

        public static List<XAttribute> Save(object target)
        {
            return Get(target.GetType())
                .Select(f => new { Name = AttributeName(f), Value = f.GetValue(target) })
                .Where(x => x.Value != null)
                .Select(x => new XAttribute(x.Name, Format(x.Value)))
                .ToList();
        }

        public static string Format(object value)
        {
            switch (value)
            {
                case bool b:
                    return b ? "true" : "false";
                case float f:
                    return (f + 0f).ToString(CultureInfo.InvariantCulture);
                case Vector2 v:
                    return Format(v.x) + "," + Format(v.y);
                case Vector3 v:
                    return Format(v.x) + "," + Format(v.y) + "," + Format(v.z);
                case IFormattable f:
                    return f.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        public static object Parse(string text, Type type)
        {
            if (type == typeof(string))
            {
                return text;
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }

            if (type == typeof(Vector2) || type == typeof(Vector3))
            {
                float[] v = text.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                return type == typeof(Vector2) ? (object)new Vector2(v[0], v[1]) : new Vector3(v[0], v[1], v[2]);
            }

            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Vector2) || type == typeof(Vector3);
        }
    }
}
