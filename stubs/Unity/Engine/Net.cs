// Stand-in for the engine's WWW, WWWForm and JsonUtility: real HTTP GET and form POST, the answer
// read a block a frame so that progress moves, with a host table that points outside addresses at
// this machine; JSON of the fields the engine's serializer sees.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public class WWW : IDisposable
    {
        /// <summary>Host names and the address on this machine that answers for them (the host's setting).</summary>
        public static Dictionary<string, string> hosts = new Dictionary<string, string>();
        /// <summary>Bytes received a frame.</summary>
        public const int block = 4096;
        static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        static List<WWW> pending = new List<WWW>();

        string url;
        WWWForm form;
        Stream stream;
        MemoryStream received = new MemoryStream();
        long total = -1;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            this.form = form;
            pending.Add(this);
        }

        /// <summary>Downloads the bundle; the engine's cache is not kept.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public string error { get; private set; }
        public bool isDone { get; private set; }
        public float progress { get { return isDone ? 1f : total > 0 ? (float)received.Length / total : 0f; } }
        public byte[] bytes { get { return received.ToArray(); } }
        public string text { get { return Encoding.UTF8.GetString(received.ToArray()); } }
        /// <summary>A new texture from the answer; an 8 by 8 blank one when it is not a picture.</summary>
        public Texture2D texture { get { return Texture2D.Decode(received.ToArray()) ?? new Texture2D(8, 8); } }
        /// <summary>
        /// The bundle is created empty and the received bytes are ignored, while the engine loads
        /// the bundle from the downloaded data.
        /// </summary>
        public AssetBundle assetBundle { get { return isDone && error == null ? new AssetBundle() : null; } }

        public void Dispose()
        {
            if (stream != null) stream.Dispose();
            pending.Remove(this);
        }

        internal static void Pump() { foreach (WWW w in pending.ToList()) w.Step(); }
        internal static void Reset() { foreach (WWW w in pending.ToList()) w.Dispose(); }

        void Step()
        {
            try
            {
                if (stream == null)
                {
                    UriBuilder uri = new UriBuilder(url);
                    if (hosts.TryGetValue(uri.Host, out string local))
                    {
                        Uri to = new Uri(local);
                        uri.Scheme = to.Scheme;
                        uri.Host = to.Host;
                        uri.Port = to.Port;
                    }
                    HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, uri.Uri);
                    if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
                    // Send blocks until the headers arrive, so the first Pump that reaches a
                    // request stalls on it, unlike the engine, which downloads in the background.
                    HttpResponseMessage response = client.Send(request, HttpCompletionOption.ResponseHeadersRead);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    total = response.Content.Headers.ContentLength ?? -1;
                    stream = response.Content.ReadAsStream();
                }
                byte[] buffer = new byte[block];
                int n = 0, r;
                while (n < block && (r = stream.Read(buffer, n, block - n)) > 0) n += r;
                received.Write(buffer, 0, n);
                if (n < block || received.Length == total) Finish();
            }
            catch (Exception e)
            {
                error = e.Message;
                Finish();
            }
        }

        void Finish()
        {
            isDone = true;
            Dispose();
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            StringBuilder sb = new StringBuilder();
            Write(sb, obj, obj.GetType());
            return sb.ToString();
        }

        /// <summary>Throws ArgumentException on text that is not JSON, as the engine does.</summary>
        public static T FromJson<T>(string json)
        {
            try
            {
                // Arrays and plain values at the top level are read here too; the engine throws
                // ArgumentException unless the JSON represents an object.
                using (JsonDocument doc = JsonDocument.Parse(json)) return (T)Read(doc.RootElement, typeof(T));
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            // Fields of nested classes are written and read whether or not their type is marked
            // Serializable, whereas the engine skips fields whose type lacks that attribute.
            return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Object).IsAssignableFrom(f.FieldType));
        }

        static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null; }

        static void Write(StringBuilder sb, object v, Type t)
        {
            if (t == typeof(string)) sb.Append(JsonSerializer.Serialize((string)v ?? ""));
            else if (t == typeof(bool)) sb.Append((bool)v ? "true" : "false");
            else if (t.IsEnum) sb.Append(Convert.ToInt64(v));
            else if (t.IsPrimitive) sb.Append(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
            else if (ElementType(t) != null)
            {
                sb.Append('[');
                int i = 0;
                foreach (object e in (IEnumerable)v ?? new object[0]) { if (i++ > 0) sb.Append(','); Write(sb, e, ElementType(t)); }
                sb.Append(']');
            }
            else
            {
                v = v ?? Activator.CreateInstance(t, true);
                sb.Append('{');
                int i = 0;
                foreach (FieldInfo f in Fields(t))
                {
                    if (i++ > 0) sb.Append(',');
                    sb.Append(JsonSerializer.Serialize(f.Name)).Append(':');
                    Write(sb, f.GetValue(v), f.FieldType);
                }
                sb.Append('}');
            }
        }

        static object Read(JsonElement e, Type t)
        {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t);
            Type element = ElementType(t);
            if (element != null)
            {
                if (e.ValueKind != JsonValueKind.Array) return null;
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonElement x in e.EnumerateArray()) list.Add(Read(x, element));
                if (!t.IsArray) return list;
                Array a = Array.CreateInstance(element, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            if (e.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON parse error: an object was expected for " + t.Name);
            object o = Activator.CreateInstance(t, true);
            foreach (FieldInfo f in Fields(t))
                if (e.TryGetProperty(f.Name, out JsonElement value) && value.ValueKind != JsonValueKind.Null) f.SetValue(o, Read(value, f.FieldType));
            return o;
        }
    }
}
