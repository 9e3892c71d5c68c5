namespace GoPxLSdk
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.Serialization;
    using MessagePack;
    using MessagePack.Formatters;
    
    /// <summary>
    /// Resolves formatters only for enums and nullable enums; other types get a null formatter so
    /// another resolver in the chain must handle them.
    /// </summary>
    internal sealed class DynamicEnumToLowerCaseStringResolver : IFormatterResolver
    {
        public static readonly DynamicEnumToLowerCaseStringResolver Instance;
        public static readonly MessagePackSerializerOptions Options;

        private DynamicEnumToLowerCaseStringResolver()
        {
        }

        public IMessagePackFormatter<T> GetFormatter<T>()
        {
            return FormatterCache<T>.Formatter;
        }

        private static class FormatterCache<T>
        {
            public static readonly IMessagePackFormatter<T> Formatter;

            /// <summary>
            /// Runs once per T, so each closed type builds its mapping tables a single time.
            /// </summary>
            static FormatterCache()
            {
                var ti = typeof(T).GetTypeInfo();
                // For T? the formatter of the underlying enum is wrapped so that nil is written
                // and read for null.
                if (Nullable.GetUnderlyingType(ti.AsType()) != null )
                {
                    ti = ti.GenericTypeArguments[0].GetTypeInfo();
                    if (!ti.IsEnum) return;

                    var underlyingFormatter = Instance.GetFormatterDynamic(ti.AsType());
                    if (underlyingFormatter == null) return;

                    var generictype = typeof(StaticNullableFormatter<>).MakeGenericType(ti.AsType());
                    Formatter = (IMessagePackFormatter<T>)Activator.CreateInstance(generictype, new object[] { underlyingFormatter });
                    return;
                }

                if (!ti.IsEnum) return;
                Formatter = (IMessagePackFormatter<T>) new EnumAsLowerCaseStringFormatter<T>();
            }
        }

        /// <summary>
        /// Instance must be assigned before any FormatterCache lookup, which reads it for nullable
        /// enums.
        /// </summary>
        static DynamicEnumToLowerCaseStringResolver()
        {
            Instance = new DynamicEnumToLowerCaseStringResolver();
            Options = new MessagePackSerializerOptions(Instance);
        }
    }

    internal sealed class EnumAsLowerCaseStringFormatter<T> : IMessagePackFormatter<T>
    {
        private readonly IReadOnlyDictionary<string, T> _nameValueMapping;
        private readonly IReadOnlyDictionary<T, string> _valueNameMapping;

        /// <summary>
        /// Reads every public static field of the enum and keys it by lowercase name. Members
        /// sharing a value keep the last name seen for writing, while each name still reads back.
        /// </summary>
        public EnumAsLowerCaseStringFormatter()
        {
            var nameValueMapping = new Dictionary<string, T>();
            var valueNameMapping = new Dictionary<T, string>();
            var fields = typeof(T).GetFields(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Static);
            foreach (var field in fields)
            {
                var name = field.Name.ToLower();
                var value = (T)field.GetValue(null);
                nameValueMapping[name] = value;
                valueNameMapping[value] = name;
            }

            _nameValueMapping = nameValueMapping;
            _valueNameMapping = valueNameMapping;
        }

        public void Serialize(ref MessagePackWriter writer, T value, MessagePackSerializerOptions options)
        {
            var ret = _valueNameMapping.TryGetValue(value, out var result);
            // Values without a named member, such as combined flags, are written with ToString,
            // which keeps their original casing.
            writer.Write(ret ? result : value.ToString());
        }

        public T Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            var val = reader.ReadString();
            var ret = _nameValueMapping.TryGetValue(val, out var result);
            // Names outside the lowercase table are parsed case-sensitively and throw when
            // unknown; a nil string reaches Enum.Parse as null and throws.
            return ret ? result : (T)Enum.Parse(typeof(T), val);
        }
    }
}
