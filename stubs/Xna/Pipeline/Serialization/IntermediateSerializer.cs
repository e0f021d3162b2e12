// Stand-in for the XNA Framework content pipeline: IntermediateSerializer, the XML form of
// content objects. <XnaContent><Asset Type="Full.Type.Name"> holds one element per public field
// and public get/set property; primitives, strings, enums (by name) and vectors ("1 2") are text;
// list and array items are <Item> elements, dictionary entries <Item><Key/><Value/></Item>. An
// element names its runtime type in a Type attribute where it differs from the declared one, and
// a null value is written as Null="true".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate
{
    /// <summary>
    /// Only public members are written, each under its own name, and referenceRelocationPath is
    /// ignored; XNA's IntermediateSerializer also takes private members marked ContentSerializer,
    /// honours its ElementName, and writes shared resources and external references.
    /// </summary>
    public static class IntermediateSerializer
    {
        private static readonly string[] VectorAxes = { "X", "Y", "Z", "W" };

        public static void Serialize<T>(XmlWriter output, T value, string referenceRelocationPath)
        {
            output.WriteStartElement("XnaContent");
            WriteElement(output, "Asset", value, null);
            output.WriteEndElement();
            output.Flush();
        }

        public static T Deserialize<T>(XmlReader input, string referenceRelocationPath)
        {
            XElement root = XElement.Load(input, LoadOptions.PreserveWhitespace);
            return (T)ReadElement(root.Element("Asset"), typeof(T));
        }

        private static void WriteElement(XmlWriter output, string name, object value, Type declaredType)
        {
            output.WriteStartElement(name);
            if (value == null)
            {
                output.WriteAttributeString("Null", "true");
            }
            else
            {
                Type type = value.GetType();
                if (type != declaredType)
                    output.WriteAttributeString("Type", type.FullName);

                if (IsText(type))
                    output.WriteString(ToText(value));
                else
                    WriteContent(output, value, type);
            }
            output.WriteEndElement();
        }

        private static void WriteContent(XmlWriter output, object value, Type type)
        {
            foreach (MemberInfo member in Members(type))
            {
                object memberValue = GetValue(member, value);
                // An optional member that holds nothing is left out.
                if (memberValue != null || !IsOptional(member))
                    WriteElement(output, member.Name, memberValue, MemberType(member));
            }

            Type[] itemTypes = ItemTypes(type);
            IDictionary dictionary = value as IDictionary;
            if (dictionary != null)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    output.WriteStartElement("Item");
                    WriteElement(output, "Key", entry.Key, itemTypes[0]);
                    WriteElement(output, "Value", entry.Value, itemTypes[1]);
                    output.WriteEndElement();
                }
            }
            else if (value is IList)
            {
                foreach (object item in (IList)value)
                    WriteElement(output, "Item", item, itemTypes[0]);
            }
        }

        private static object ReadElement(XElement element, Type declaredType)
        {
            if ((string)element.Attribute("Null") == "true")
                return null;

            XAttribute typeName = element.Attribute("Type");
            Type type = typeName == null ? declaredType : FindType(typeName.Value);

            if (IsText(type))
                return FromText(element.Value, type);

            Type[] itemTypes = ItemTypes(type);
            if (type.IsArray)
            {
                XElement[] items = element.Elements("Item").ToArray();
                Array array = Array.CreateInstance(itemTypes[0], items.Length);
                for (int i = 0; i < items.Length; i++)
                    array.SetValue(ReadElement(items[i], itemTypes[0]), i);
                return array;
            }

            object value = Activator.CreateInstance(type, true);
            foreach (MemberInfo member in Members(type))
            {
                XElement child = element.Element(member.Name);
                if (child != null)
                    SetValue(member, value, ReadElement(child, MemberType(member)));
                else if (!IsOptional(member))
                    throw new XmlException("Element " + member.Name + " of " + type.FullName + " is missing.");
            }

            IDictionary dictionary = value as IDictionary;
            foreach (XElement item in element.Elements("Item"))
            {
                if (dictionary != null)
                    dictionary.Add(ReadElement(item.Element("Key"), itemTypes[0]), ReadElement(item.Element("Value"), itemTypes[1]));
                else if (value is IList)
                    ((IList)value).Add(ReadElement(item, itemTypes[0]));
            }
            return value;
        }

        /// <summary>
        /// Public fields and public get/set properties, less the ignored ones and those that the
        /// framework's own classes declare (a list's Capacity is not content).
        /// </summary>
        private static List<MemberInfo> Members(Type type)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            foreach (MemberInfo member in type.GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                FieldInfo field = member as FieldInfo;
                PropertyInfo property = member as PropertyInfo;
                bool readWrite = field != null ? !field.IsInitOnly
                    : property != null && property.GetGetMethod() != null && property.GetSetMethod() != null
                        && property.GetIndexParameters().Length == 0;

                if (readWrite && member.DeclaringType.Assembly != typeof(object).Assembly
                    && !Attribute.IsDefined(member, typeof(ContentSerializerIgnoreAttribute))
                    && !members.Any(m => m.Name == member.Name))
                    members.Add(member);
            }
            return members;
        }

        private static bool IsOptional(MemberInfo member)
        {
            ContentSerializerAttribute attribute = (ContentSerializerAttribute)Attribute.GetCustomAttribute(member, typeof(ContentSerializerAttribute));
            return attribute != null && attribute.Optional;
        }

        private static Type MemberType(MemberInfo member)
        {
            FieldInfo field = member as FieldInfo;
            return field != null ? field.FieldType : ((PropertyInfo)member).PropertyType;
        }

        private static object GetValue(MemberInfo member, object target)
        {
            FieldInfo field = member as FieldInfo;
            return field != null ? field.GetValue(target) : ((PropertyInfo)member).GetValue(target, null);
        }

        private static void SetValue(MemberInfo member, object target, object value)
        {
            FieldInfo field = member as FieldInfo;
            if (field != null)
                field.SetValue(target, value);
            else
                ((PropertyInfo)member).SetValue(target, value, null);
        }

        /// <summary>
        /// The declared item type of an array or list, or the key and value types of a dictionary.
        /// </summary>
        private static Type[] ItemTypes(Type type)
        {
            if (type.IsArray)
                return new Type[] { type.GetElementType() };
            foreach (Type face in type.GetInterfaces())
            {
                if (face.IsGenericType && (face.GetGenericTypeDefinition() == typeof(IList<>)
                    || face.GetGenericTypeDefinition() == typeof(IDictionary<,>)))
                    return face.GetGenericArguments();
            }
            return new Type[] { typeof(object), typeof(object) };
        }

        /// <summary>
        /// Finds a type by full name in the loaded assemblies.
        /// </summary>
        private static Type FindType(string name)
        {
            Assembly[] loaded = AppDomain.CurrentDomain.GetAssemblies();
            return Type.GetType(name,
                delegate(AssemblyName assemblyName)
                {
                    return loaded.FirstOrDefault(a => a.GetName().Name == assemblyName.Name) ?? Assembly.Load(assemblyName);
                },
                delegate(Assembly assembly, string typeName, bool ignoreCase)
                {
                    if (assembly != null)
                        return assembly.GetType(typeName);
                    return loaded.Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
                },
                true);
        }

        private static bool IsVector(Type type)
        {
            return type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4);
        }

        private static bool IsText(Type type)
        {
            // XNA also writes types such as Color, Rectangle and Matrix as compact text; here only
            // primitives, enums, strings and vectors are text, and any other struct gets one
            // element per public member.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || IsVector(type);
        }

        private static string ToText(object value)
        {
            Type type = value.GetType();
            if (IsVector(type))
                return string.Join(" ", VectorAxes.Where(axis => type.GetField(axis) != null).Select(axis => ToText(type.GetField(axis).GetValue(value))));
            if (value is bool)
                return (bool)value ? "true" : "false";
            if (value is float || value is double)
                return ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object FromText(string text, Type type)
        {
            if (type == typeof(string))
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, text.Trim());
            if (IsVector(type))
            {
                object vector = Activator.CreateInstance(type);
                string[] numbers = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < numbers.Length; i++)
                    type.GetField(VectorAxes[i]).SetValue(vector, float.Parse(numbers[i], CultureInfo.InvariantCulture));
                return vector;
            }
            return Convert.ChangeType(text.Trim(), type, CultureInfo.InvariantCulture);
        }
    }
}
