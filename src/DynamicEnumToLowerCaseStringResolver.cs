/*
 * Supplies MessagePack formatters that write enum values as lower-case member names and read them
 * back. The resolver's generic cache builds one formatter per type on its first request. A plain
 * enum gets an EnumAsLowerCaseStringFormatter, a nullable enum gets that formatter wrapped in a
 * nullable formatter, and any other type is left with a null formatter. Options bundles the single
 * Instance so callers can pass it straight to the serializer.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MessagePack;
using MessagePack.Formatters;

namespace GoPxLSdk
{
	/// <summary>
	/// Resolves enum to lower case string.
	/// </summary>
	internal sealed class DynamicEnumToLowerCaseStringResolver: IFormatterResolver
	{
		public static readonly DynamicEnumToLowerCaseStringResolver Instance;
		public static readonly MessagePackSerializerOptions Options;

		/// <summary>
		/// Instance must exist before Options is built, because Options captures it.
		/// </summary>
		static DynamicEnumToLowerCaseStringResolver() {
			Instance = new DynamicEnumToLowerCaseStringResolver();
			Options = new MessagePackSerializerOptions(Instance);
		}

		private DynamicEnumToLowerCaseStringResolver() {}

		public IMessagePackFormatter<T> GetFormatter<T>() => FormatterCache<T>.Formatter;

		private static class FormatterCache<T>
		{
			public static readonly IMessagePackFormatter<T> Formatter;

#pragma warning disable 618, 612

			static FormatterCache() {
				var ti = typeof(T).GetTypeInfo();

				var underlyingType = Nullable.GetUnderlyingType(ti.AsType());
				if (underlyingType != null) {
					ti = underlyingType.GetTypeInfo();
					if (ti.IsEnum) {
						// The inner formatter is resolved through this same resolver, so it is the
						// lower-case formatter for the underlying enum.
						var innerFormatter = DynamicEnumToLowerCaseStringResolver.Instance.GetFormatterDynamic(ti.AsType());
						if (innerFormatter == null) {
							return;
						}

						var ft = typeof(StaticNullableFormatter<>).MakeGenericType(ti.AsType());
						Formatter = (IMessagePackFormatter<T>)Activator.CreateInstance(ft, new object[] { innerFormatter });
					}
				} else {
					if (ti.IsEnum) {
						Formatter = new EnumAsLowerCaseStringFormatter<T>();
					}
				}
			}
		}
	}

	internal sealed class EnumAsLowerCaseStringFormatter<T> : IMessagePackFormatter<T>
	{
		private readonly IReadOnlyDictionary<string, T> _nameValueMapping;
		private readonly IReadOnlyDictionary<T, string> _valueNameMapping;

		/// <summary>
		/// The maps are built from the enum's public static fields, which are its members. When two
		/// names share a value, the later field wins in the value-to-name map, so that name is the
		/// one written.
		/// </summary>
		public EnumAsLowerCaseStringFormatter() {
			var fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
			var nameValueMapping = new Dictionary<string, T>();
			var valueNameMapping = new Dictionary<T, string>();

			foreach (var field in fields) {
				var name = field.Name.ToLower();
				var value = (T)field.GetValue(null);
				nameValueMapping[name] = value;
				valueNameMapping[value] = name;
			}

			_nameValueMapping = nameValueMapping;
			_valueNameMapping = valueNameMapping;
		}

		public void Serialize(ref MessagePackWriter writer, T value, MessagePackSerializerOptions options) {
			if (!_valueNameMapping.TryGetValue(value, out string name)) {
				// A value with no declared member, such as combined flags, falls back to
				// ToString(), which keeps the declared casing or digits.
				name = value.ToString();
			}

			writer.Write(name);
		}

		public T Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options) {
			var name = reader.ReadString();
			if (!_nameValueMapping.TryGetValue(name, out var value)) {
				value = (T)Enum.Parse(typeof(T), name);
			}

			return value;
		}
	}
}
