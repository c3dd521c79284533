// Stand-in for the Unity engine's WWW (real HTTP through HttpClient) and PlayerPrefs (kept in a file,
// so that they last between runs as on a phone).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using LitJson;

namespace UnityEngine
{
    /// <summary>
    /// An HTTP request, finished within the constructor. Setting GAME_SERVER (e.g.
    /// http://127.0.0.1:5080) sends every request to that server, keeping path and query.
    /// </summary>
    public class WWW : YieldInstruction
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(10) };
        byte[] body = new byte[0];

        public string error { get; private set; }
        public string text { get; private set; } = "";
        public float progress { get; private set; }
        public bool isDone { get; private set; }
        /// <summary>Header names in upper case, as Unity gives them.</summary>
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null)
        {
        }

        /// <summary>A POST of the data as a form, with the headers sent as they are.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            // The request runs to its end inside the constructor and blocks the caller, so isDone
            // is already true when the constructor returns. Unity's WWW downloads in the
            // background and turns isDone true in a later frame.
            try
            {
                Send(url, postData, headers);
            }
            catch (UriFormatException)
            {
                error = "URL malformed: " + url;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            progress = 1;
            isDone = true;
        }

        void Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var target = new Uri(url, UriKind.Absolute);
            string server = Environment.GetEnvironmentVariable("GAME_SERVER");
            if (!string.IsNullOrEmpty(server))
            {
                target = new Uri(new Uri(server), target.PathAndQuery);
            }
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            foreach (var header in headers ?? new Dictionary<string, string>())
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                {
                    request.Content.Headers.Remove(header.Key);
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            using (HttpResponseMessage response = client.Send(request))
            {
                var data = new MemoryStream();
                response.Content.ReadAsStream().CopyTo(data);
                body = data.ToArray();
                text = System.Text.Encoding.UTF8.GetString(body);
                foreach (var header in response.Headers)
                {
                    responseHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                }
                foreach (var header in response.Content.Headers)
                {
                    responseHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                }
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
        }

        public Texture2D texture { get { return Texture2D.FromBytes(body); } }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }

    /// <summary>Kept in the JSON file that PLAYERPREFS_FILE names, else PlayerPrefs.json beside the program.</summary>
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, string> values;

        public static string file
        {
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json"); }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (loadedFrom != file)
                {
                    loadedFrom = file;
                    values = File.Exists(file) ? JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        /// <summary>All keys and values, for the host to show.</summary>
        public static IReadOnlyDictionary<string, string> All { get { return Values; } }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out string value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Each change is written to the file at once, unlike Unity, which keeps changes in
            // memory until PlayerPrefs.Save is called or the application quits.
            Save();
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllText(file, JsonMapper.ToJson(values));
        }
    }
}
