using Newtonsoft.Json;

namespace FENLEVIA
{
    /// <summary>
    /// JSON for saved data; unlike the engine's own JSON it keeps 2D arrays and dictionaries.
    /// </summary>
    public static class FastJson
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            // Lists and objects made by a constructor are replaced, not appended to.
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static string Serialize<T>(T data)
        {
            return JsonConvert.SerializeObject(data, settings);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }
    }
}
