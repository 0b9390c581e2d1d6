// Stand-in for the Unity editor API (UnityEditor.PackageManager Client and Requests): package requests work on the
// project's Packages/manifest.json (`dependencies`: name -> version) and complete on a later editor tick.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEditor.PackageManager.Requests;

namespace UnityEditor.PackageManager
{
    public enum StatusCode
    {
        InProgress,
        Success,
        Failure,
    }

    /// <summary>
    /// Unity's Error also carries an errorCode, but this stub keeps only the message.
    /// </summary>
    public class Error
    {
        internal Error(string message) => this.message = message;

        public string message { get; }
    }

    public class PackageInfo
    {
        internal PackageInfo(string name, string version) => (this.name, this.version) = (name, version);

        public string name { get; }
        public string version { get; }
    }

    public class PackageCollection : IEnumerable<PackageInfo>
    {
        private readonly List<PackageInfo> _packages;

        internal PackageCollection(List<PackageInfo> packages) => _packages = packages;

        public IEnumerator<PackageInfo> GetEnumerator() => _packages.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _packages.GetEnumerator();
    }

    public static class Client
    {
        private const string ManifestPath = "Packages/manifest.json";
        private static readonly List<Request> Requests = new List<Request>();
        private static int _tick;

        internal static bool Pending => Requests.Count > 0;

        /// <summary>
        /// The manifest's dependencies, plus the packages embedded under Packages/ (and, with indirect dependencies,
        /// what their package.json files depend on).
        /// </summary>
        public static ListRequest List(bool offlineMode, bool includeIndirectDependencies) => Queue(new ListRequest(), r =>
        {
            // offlineMode is ignored, and indirect dependencies come only from package.json files
            // under Packages/. Unity resolves packages through its package registry, which this
            // stub never contacts.
            var packages = Dependencies(Manifest()).Select(d => new PackageInfo(d.Key, (string)d.Value)).ToList();
            foreach (string file in Directory.Exists("Packages") ? Directory.GetFiles("Packages", "package.json", SearchOption.AllDirectories) : new string[0])
            {
                if (JsonNode.Parse(File.ReadAllText(file)) is JsonObject p && (string)p["name"] is string n && packages.All(x => x.name != n))
                {
                    packages.Add(new PackageInfo(n, (string)p["version"] ?? "0.0.0"));
                    var deps = includeIndirectDependencies && p["dependencies"] is JsonObject pd ? pd.Where(x => packages.All(y => y.name != x.Key)).ToList() : new();
                    packages.AddRange(deps.Select(x => new PackageInfo(x.Key, (string)x.Value)));
                }
            }

            r.Result = new PackageCollection(packages);
        });

        /// <summary>Adds "name@version" to the manifest's dependencies (without a version only a listed package resolves).</summary>
        public static AddRequest Add(string identifier) => Queue(new AddRequest(), r =>
        {
            int at = identifier.IndexOf('@');
            string name = at > 0 ? identifier.Substring(0, at) : identifier;
            JsonObject manifest = Manifest();
            string version = at > 0 ? identifier.Substring(at + 1) : (string)Dependencies(manifest)[name];
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(version))
            {
                r.Fail($"Cannot resolve package [{identifier}]: give name@version (no package registry in this editor).");
                return;
            }

            Dependencies(manifest)[name] = version;
            Save(manifest);
            r.Result = new PackageInfo(name, version);
        });

        public static RemoveRequest Remove(string packageName) => Queue(new RemoveRequest(), r =>
        {
            JsonObject manifest = Manifest();
            if (!Dependencies(manifest).Remove(packageName))
            {
                r.Fail($"Cannot remove package [{packageName}]: it is not a dependency of the project.");
                return;
            }

            Save(manifest);
        });

        private static T Queue<T>(T request, Action<T> work) where T : Request
        {
            request.Tick = _tick;
            request.Work = () => work(request);
            Requests.Add(request);
            return request;
        }

        /// <summary>Completes the requests made before this tick.</summary>
        internal static void Tick()
        {
            _tick++;
            foreach (Request r in Requests.Where(x => x.Tick < _tick).ToList())
            {
                Requests.Remove(r);
                try
                {
                    r.Work();
                }
                catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException)
                {
                    r.Fail(e.Message);
                }

                r.Status = r.Error == null ? StatusCode.Success : StatusCode.Failure;
            }
        }

        internal static void Reset() => Requests.Clear();

        private static JsonObject Manifest() => File.Exists(ManifestPath) ? JsonNode.Parse(File.ReadAllText(ManifestPath)) as JsonObject ?? new JsonObject() : new JsonObject();

        private static JsonObject Dependencies(JsonObject manifest)
        {
            if (!(manifest["dependencies"] is JsonObject deps))
            {
                manifest["dependencies"] = deps = new JsonObject();
            }

            return deps;
        }

        private static void Save(JsonObject manifest)
        {
            Directory.CreateDirectory("Packages");
            File.WriteAllText(ManifestPath, manifest.ToJsonString(AssetDump.Indented));
        }
    }
}

namespace UnityEditor.PackageManager.Requests
{
    public abstract class Request
    {
        internal int Tick;
        internal Action Work;

        public bool IsCompleted => this.Status != StatusCode.InProgress;
        public StatusCode Status { get; internal set; }
        public Error Error { get; private set; }

        internal void Fail(string message) => this.Error = new Error(message);
    }

    public abstract class Request<T> : Request
    {
        public T Result { get; internal set; }
    }

    public sealed class ListRequest : Request<PackageCollection>
    {
    }

    public sealed class AddRequest : Request<PackageInfo>
    {
    }

    public sealed class RemoveRequest : Request
    {
    }
}
