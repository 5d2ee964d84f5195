// Stand-in for RestSharp.Serializers.NewtonsoftJson (its NuGet builds serve only RestSharp 108+): registers Json.NET as RestSharp 106's serializer.
using Newtonsoft.Json;
using RestSharp.Serialization;

namespace RestSharp.Serializers.NewtonsoftJson
{
    /// <summary>
    /// Json.NET for request bodies and responses.
    /// </summary>
    public class JsonNetSerializer : IRestSerializer
    {
        /// <summary>
        /// These are plain default settings, so property names keep their C# casing and nulls are
        /// written. The published package's serializer defaults to camel-case names and ignores
        /// nulls.
        /// </summary>
        private readonly JsonSerializerSettings settings = new JsonSerializerSettings();

        public string[] SupportedContentTypes { get; } =
        {
            "application/json", "text/json", "text/x-json", "text/javascript", "*+json"
        };

        public DataFormat DataFormat => DataFormat.Json;

        public string ContentType { get; set; } = "application/json";

        public string Serialize(object obj) => obj == null ? null : JsonConvert.SerializeObject(obj, settings);

        public string Serialize(Parameter parameter) => Serialize(parameter.Value);

        public T Deserialize<T>(IRestResponse response)
        {
            if (string.IsNullOrEmpty(response.Content))
                return default;

            return JsonConvert.DeserializeObject<T>(response.Content, settings);
        }
    }

    public static class RestClientExtensions
    {
        public static IRestClient UseNewtonsoftJson(this IRestClient client)
            => client.UseSerializer(() => new JsonNetSerializer());
    }
}
