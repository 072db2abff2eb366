/*
 * Deserializes JSON text with Json.NET, either into a string-keyed dictionary or into a
 * caller-chosen type. The dictionary version logs any failure through Logs and returns null; the
 * typed version lets exceptions reach the caller.
 */
using Commun;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.IO;


/// <summary>
/// 需添加Newtoonsoft.Json.dll
/// </summary>

namespace Commun
{
    public static class JsonHelper
    {
        /// <summary>
        /// 将Json 转成Dictionary
        /// </summary>
        /// <param name="JsonValue"></param>
        /// <returns></returns>
        public static Dictionary<string,object> JsonDeserializeToDictionary(string JsonValue)
        {
            try
            {
                StringReader deserializeReader = new StringReader(JsonValue);
                JsonTextReader jsonReader = new JsonTextReader(deserializeReader);
                JsonSerializer se = new JsonSerializer();
                // Values typed as object keep Json.NET's own types, so nested objects and arrays
                // come back as JObject and JArray rather than dictionaries or lists.
                return se.Deserialize<Dictionary<string, object>>(jsonReader);
            }
            catch (System.Exception ex)
            {
                Logs.LogWrite(ex);
                return null;
            }
        }

        public static T JsonDeserializeToModel<T>(string JsonValue)
        {
            StringReader deserializeReader = new StringReader(JsonValue);
            JsonTextReader jsonReader = new JsonTextReader(deserializeReader);
            JsonSerializer se = new JsonSerializer();
            // A null JsonValue makes the StringReader constructor throw ArgumentNullException
            // here, and nothing catches it.
            return se.Deserialize<T>(jsonReader);
        }

    }
}
