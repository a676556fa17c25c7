/*
 * Defines the structured form of an employee user-defined field, and a Json.NET converter that
 * lets one JSON property carry either a legacy string or an array of those fields. EmployeeView
 * routes its userDefinedFields property through the converter. On read, an array becomes a list of
 * field views, null stays null, and a string is kept as is when the target type is object or
 * otherwise parsed into fields. On write, strings, lists and other values are each emitted in
 * their own form. The legacy parser splits name=value pairs and infers each field's type from the
 * second character of its name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace WebApiViewModels.PayrollViewModels
{
    public class EmployeeUserDefinedFieldView
    {
        public virtual string PageName { get; set; }
        public virtual string FieldName { get; set; }
        public virtual string FieldDescription { get; set; }
        public virtual string FieldType { get; set; }
        public virtual string Value { get; set; }
        public virtual int DisplayOrder { get; set; }
    }

    public class EmployeeUserDefinedFieldsJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Accepting object is what lets EmployeeView's object-typed UserDefinedFieldsJson use
            // this converter.
            return objectType == typeof(object) || typeof(IList<EmployeeUserDefinedFieldView>).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            if (reader.TokenType == JsonToken.StartArray)
            {
                return serializer.Deserialize<IList<EmployeeUserDefinedFieldView>>(reader);
            }

            if (reader.TokenType == JsonToken.String)
            {
                var legacyValue = reader.Value as string;
                // For an object target, such as UserDefinedFieldsJson, the raw string is returned
                // so the property setter can store it in UserDefinedFields.
                if (objectType == typeof(object))
                {
                    return legacyValue;
                }

                return ParseLegacyUdfString(legacyValue);
            }

            // Numbers, booleans and JSON objects all end here with an exception.
            throw new JsonSerializationException($"Unexpected token {reader.TokenType} when parsing userDefinedFields");
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            if (value is string stringValue)
            {
                writer.WriteValue(stringValue);
                return;
            }

            // Each field goes through the serializer, so its property names follow whatever naming
            // settings that serializer carries.
            if (value is IList<EmployeeUserDefinedFieldView> fields)
            {
                writer.WriteStartArray();
                foreach (var field in fields)
                {
                    serializer.Serialize(writer, field);
                }
                writer.WriteEndArray();
                return;
            }

            serializer.Serialize(writer, value);
        }

        private static IList<EmployeeUserDefinedFieldView> ParseLegacyUdfString(string udfString)
        {
            var result = new List<EmployeeUserDefinedFieldView>();
            if (string.IsNullOrWhiteSpace(udfString))
            {
                return result;
            }

            // A name is a run of characters other than ';' and '='. The value is either a quoted
            // run that may contain ';', or everything up to the next ';'. For `xcName=abc;
            // xiAge="4;2"` this yields xcName=abc and xiAge=4;2. A match running past five seconds
            // throws RegexMatchTimeoutException.
            var matches = Regex.Matches(
                udfString,
                @"([^;=]+)=(?:""([^""]*)""|([^;]*))",
                RegexOptions.None,
                TimeSpan.FromSeconds(5));

            var displayOrder = 1;
            foreach (Match match in matches)
            {
                var fieldName = match.Groups[1].Value.Trim();
                // Quoted values are taken exactly, including surrounding spaces, while unquoted
                // values are trimmed.
                var value = match.Groups[2].Success
                    ? match.Groups[2].Value
                    : match.Groups[3].Value.Trim();

                // A name made only of spaces trims to empty and is skipped. Because displayOrder
                // advances only on added fields, the orders run 1, 2, 3 with no gaps.
                if (string.IsNullOrEmpty(fieldName))
                {
                    continue;
                }

                result.Add(new EmployeeUserDefinedFieldView
                {
                    PageName = string.Empty,
                    FieldName = fieldName,
                    FieldDescription = string.Empty,
                    FieldType = GetLegacyFieldType(fieldName),
                    Value = value ?? string.Empty,
                    DisplayOrder = displayOrder++
                });
            }

            return result;
        }

        private static string GetLegacyFieldType(string fieldName)
        {
            // Names shorter than two characters have no second character to inspect, so they fall
            // back to String.
            if (string.IsNullOrEmpty(fieldName) || fieldName.Length < 2)
            {
                return "String";
            }

            // The test ignores case. "xiAge" and "XIAge" both give Integer, and any unlisted
            // letter gives String.
            switch (char.ToLowerInvariant(fieldName[1]))
            {
                case 'c':
                    return "String";
                case 'f':
                    return "Double";
                case 'i':
                    return "Integer";
                case 'd':
                    return "Date";
                case 'b':
                    return "Boolean";
                case 'l':
                    return "Lookup";
                default:
                    return "String";
            }
        }
    }
}
