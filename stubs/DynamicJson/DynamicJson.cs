// Stand-in for Codeplex.Data.DynamicJson (not served by any registry): the members that
// ShosabiApiLibrary calls, handing the JSON reading on to Newtonsoft.Json.
using System.Dynamic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Codeplex.Data
{
    /// <summary>A JSON object or array read through dynamic member access.</summary>
    public class DynamicJson : DynamicObject
    {
        private readonly JToken token;

        private DynamicJson(JToken token)
        {
            this.token = token;
        }

        /// <summary>Reads JSON text; strings stay strings (no date conversion).</summary>
        public static dynamic Parse(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return Wrap(JToken.ReadFrom(reader));
            }
        }

        /// <summary>True when the object holds a member of that name.</summary>
        public bool IsDefined(string name)
        {
            return token is JObject obj && obj.Property(name) != null;
        }

        // An absent member reads as null.
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = token is JObject obj ? Wrap(obj[binder.Name]) : null;
            return true;
        }

        // An array converts to object[] of its elements.
        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            result = token is JArray array ? array.Select(Wrap).ToArray() : null;
            return result != null && binder.Type.IsAssignableFrom(typeof(object[]));
        }

        /// <summary>The JSON text of this object or array.</summary>
        public override string ToString()
        {
            return token.ToString(Formatting.None);
        }

        private static object Wrap(JToken t)
        {
            if (t == null) return null;
            if (t is JValue value) return value.Value;
            return new DynamicJson(t);
        }
    }
}
