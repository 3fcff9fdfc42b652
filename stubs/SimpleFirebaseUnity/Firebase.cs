// Replacement for SimpleFirebaseUnity, a REST client for the Firebase Realtime Database: a GET of
// https://<host>/.json?<param>, parsed as JSON into a DataSnapshot and reported on the main thread
// through OnGetSuccess; a request that fails reports nothing. The FIREBASE_URL environment setting (e.g.
// http://127.0.0.1:8080) replaces https://<host>, so a run or a test can serve the data locally.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace SimpleFirebaseUnity
{
    public sealed class DataSnapshot
    {
        readonly object value;

        public DataSnapshot(string json)
        {
            value = Convert(JsonDocument.Parse(json).RootElement);
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public T Value<T>() => value is T t ? t : default(T);

        /// <summary>The keys of a JSON object, or null for any other value.</summary>
        public List<string> Keys => (value as Dictionary<string, object>)?.Keys.ToList();
    }

    public sealed class Firebase
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly string host;

        public event Action<Firebase, DataSnapshot> OnGetSuccess;

        Firebase(string host) { this.host = host; }

        public static Firebase CreateNew(string host, string credential) => new Firebase(host);

        string Url(string param)
        {
            string root = Environment.GetEnvironmentVariable("FIREBASE_URL");
            return (string.IsNullOrEmpty(root) ? "https://" + host : root.TrimEnd('/')) + "/.json" +
                (string.IsNullOrEmpty(param) ? "" : "?" + param);
        }

        internal void Get(string param)
        {
            Task<string> request = client.GetStringAsync(Url(param));
            Action<float> poll = null;
            poll = dt =>
            {
                if (!request.IsCompleted) return;
                Engine.Tick -= poll;
                DataSnapshot snapshot = null;
                if (request.IsCompletedSuccessfully)
                {
                    try { snapshot = new DataSnapshot(request.Result); }
                    catch (JsonException) { }
                }
                if (snapshot != null) OnGetSuccess?.Invoke(this, snapshot);
            };
            Engine.Tick += poll;
        }
    }

    /// <summary>Runs the queued requests, here each as soon as it is added.</summary>
    public sealed class FirebaseQueue
    {
        public FirebaseQueue(bool autoStart) { }
        public void AddQueueGet(Firebase firebase, string param) => firebase.Get(param);
    }
}
