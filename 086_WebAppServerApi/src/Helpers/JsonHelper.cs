/*
 * Converts between JSON text and .NET values for the web API, mostly with Newtonsoft.Json, while
 * GetValue unwraps System.Text.Json elements. The array converters return an empty array for empty
 * input or for JSON whose top level is not an array.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.Json;

namespace WebAppServerApi.Helpers
{
    public class JsonHelper
    {
        /// <summary>
        /// Convert string to string array
        /// </summary>
        /// <param name="stringArray">stringArray</param>
        /// <returns></returns>
        public static string[] ConvertToStringArray(string stringArray)
        {
            string[] result;

            if (string.IsNullOrEmpty(stringArray)) return new string[0];

            var jsonArray = (JsonConvert.DeserializeObject(stringArray)) as JArray;
            if (jsonArray == null) return new string[0];

            result = new string[jsonArray.Count];

            var index = 0;
            foreach (var jsonStringValue in jsonArray)
            {
                // Stores each token's ToString(): strings come back without quotes, while nested
                // objects come back as indented JSON text.
                result[index++] = jsonStringValue.ToString();
            }

            return result;
        }

        /// <summary>
        /// Convert string to int array
        /// </summary>
        /// <param name="stringArray">stringArray</param>
        /// <returns></returns>
        public static int[] ConvertToIntArray(string stringArray)
        {
            int[] result;

            if (string.IsNullOrEmpty(stringArray)) return new int[0];

            var jsonArray = (JsonConvert.DeserializeObject(stringArray)) as JArray;
            if (jsonArray == null) return new int[0];

            result = new int[jsonArray.Count];

            var index = 0;
            foreach (var jsonStringValue in jsonArray)
            {
                // Elements that do not parse as int, such as 2.5 or "x", become 0 instead of
                // failing.
                int.TryParse(jsonStringValue.ToString(), out int val);

                result[index++] = val;
            }

            return result;
        }

        /// <summary>
        /// Convert object to json string
        /// </summary>
        /// <param name="obj">object</param>
        /// <returns></returns>
        public static string ConvertToJsonString(object obj)
        {
            // Null gives an empty string, not the JSON literal null.
            if (obj == null)
                return "";

            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Gets value based on jsonElement type
        /// </summary>
        /// <param name="value">object</param>
        /// <returns></returns>
        public static object GetValue(object value)
        {
            if (value is JsonElement jsonElement)
            {
                // Strings and booleans become plain .NET values. Numbers, objects and arrays are
                // re-read by Newtonsoft from their raw text, so 5 becomes a long and an object
                // becomes a JObject.
                if (jsonElement.ValueKind == JsonValueKind.String)
                {
                    value = jsonElement.GetString();
                }
                else
                    if (jsonElement.ValueKind == JsonValueKind.True || jsonElement.ValueKind == JsonValueKind.False)
                {
                    value = jsonElement.GetBoolean();
                }
                else
                {
                    value = JsonConvert.DeserializeObject(value.ToString());
                }
            }

            // Values that are not a JsonElement are returned unchanged.
            return value;
        }
    }
}
