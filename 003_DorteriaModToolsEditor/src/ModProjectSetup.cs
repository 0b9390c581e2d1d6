/*
 * Sets up a Unity editor project for mod work each time the editor loads. It sets Standalone API
 * compatibility to .NET 4.x and switches the input handler setting through reflection. It then
 * compares installed packages with a fixed list. The static constructor starts an asynchronous
 * package listing and hooks EditorUpdate into the editor update loop. EditorUpdate is polled every
 * tick as a small state machine: it first turns the listing into queued adds and removes, then
 * runs those one request at a time, and unhooks itself once nothing remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEditor.PackageManager;
using UnityEngine;
using UnityEditor.PackageManager.Requests;

namespace Dorteria.ModTools.Editor
{
    /// <summary>
    /// InitializeOnLoad runs the static constructor on every editor load and script recompile, so
    /// these checks repeat after each domain reload.
    /// </summary>
    [InitializeOnLoad]
    public static class ModProjectSetup
    {
        /// <summary>
        /// Required entries are installed when absent and compared by version when present;
        /// Prohibited entries are removed when present, and their listed version is never compared.
        /// </summary>
        private enum PackageType
        {
            Required = 0,
            Prohibited = 1
        }

        static ModProjectSetup()
        {
            // Each entry holds a package name, a version and its type. For Required entries the
            // version is the minimum accepted and the one installed. List order decides the order
            // in which actions are queued and then run.
            _packages = new List<(string name, string version, PackageType type)>()
            {
                ("com.unity.collab-proxy", "0.0.0", PackageType.Prohibited), // Not required at this time, but it gets added by default
                ("com.unity.visualscripting", "0.0.0", PackageType.Prohibited), // Not required at this time, but it gets added by default
                ("com.unity.ugui", "1.0.0", PackageType.Required),
                ("com.unity.textmeshpro", "3.0.6", PackageType.Required),
                ("com.unity.collections", "1.2.4", PackageType.Required),
                ("com.unity.mathematics", "1.2.6", PackageType.Required),
                ("com.unity.burst", "1.6.6", PackageType.Required),
            };

            if (PlayerSettings.GetApiCompatibilityLevel(BuildTargetGroup.Standalone) != ApiCompatibilityLevel.NET_4_6)
            {
                Debug.Log("Updating the .NET API compatibility level to .NET 4.x in the player settings");
                PlayerSettings.SetApiCompatibilityLevel(BuildTargetGroup.Standalone, ApiCompatibilityLevel.NET_4_6);
            }

            // GetSerializedObject is a non-public static method reached by reflection; if it is
            // not found, the null-conditional yields null and the branch below logs an error
            // instead of throwing.
            var serializedSettings = typeof(PlayerSettings).GetMethod(
                "GetSerializedObject",
                BindingFlags.NonPublic | BindingFlags.Static)
            ?.Invoke(null, null) as SerializedObject;

            if (serializedSettings == null)
            {
                Debug.LogError("Unable to get the serialized player settings");
            }
            else
            {
                var activeInputHandler = serializedSettings?.FindProperty("activeInputHandler");

                if (activeInputHandler == null)
                {
                    Debug.LogError("Unable to find the 'activeInputHandler' serialized property in player settings");
                }
                else
                {
                    // 0 = legacy input handler
                    // 1 = new input handler
                    // 2 = both
                    activeInputHandler.intValue = 1;
                }

                // Writes the change back to player settings without an undo entry; when the
                // property was not found nothing was modified, so this writes nothing new.
                serializedSettings.ApplyModifiedPropertiesWithoutUndo();
            }

            // The arguments request offline mode and include indirect dependencies, so transitive
            // packages also count as installed.
            _packageListRequest = Client.List(true, true);
            EditorApplication.update += EditorUpdate;
        }

        /// <summary>
        /// Invokes the editor's internal LogEntries.Clear through reflection; every lookup is
        /// null-conditional, so a missing type or method makes this do nothing.
        /// </summary>
        private static void ClearLog()
        {
            var assembly = Assembly.GetAssembly(typeof(UnityEditor.Editor));
            var type = assembly?.GetType("UnityEditor.LogEntries");
            var method = type?.GetMethod("Clear", BindingFlags.Static | BindingFlags.Public);
            method?.Invoke(null, null);
        }

        /// <summary>
        /// Handles one stage per tick, in priority order: the listing result, then a running add or
        /// remove, then starting the next queued action, otherwise unsubscribing.
        /// </summary>
        private static void EditorUpdate()
        {
            if (_packageListRequest != null)
            {
                if (_packageListRequest.IsCompleted)
                {
                    if (_packageListRequest.Status == StatusCode.Success)
                    {
                        foreach (var package in _packages)
                        {
                            // Packages are matched by exact name only.
                            var existingPackage = _packageListRequest.Result.FirstOrDefault(x => x.name == package.name);

                            if (existingPackage == null)
                            {
                                if (package.type == PackageType.Required)
                                {
                                    _packagesPendingAction.Add(package);
                                    Debug.Log($"Package '{package.name}@{package.version}' needs to be installed.");
                                }
                                else if (package.type == PackageType.Prohibited)
                                {
                                    // Nothing to do because a prohibited package is not currently installed
                                }
                            }
                            else
                            {
                                if (package.type == PackageType.Prohibited)
                                {
                                    // Queues the installed name and version rather than the
                                    // placeholder version from the fixed list.
                                    _packagesPendingAction.Add((existingPackage.name, existingPackage.version, PackageType.Prohibited));
                                    Debug.Log($"Package '{existingPackage.name}@{existingPackage.version}' needs to be removed.");
                                }
                                else if (new Version(existingPackage.version.Split('-')[0]) < new Version(package.version))
                                {
                                    // The version check strips everything after the first dash, so
                                    // "1.2.4-preview" compares as 1.2.4; against a required 1.2.6
                                    // it lands here, and this is only logged, never queued.
                                    Debug.LogError($"Package '{existingPackage.name}@{existingPackage.version}' is currently installed but the required version is '{package.version}'. Updating to version {package.version} is recommended");
                                }
                                else if (existingPackage.version != package.version)
                                {
                                    // Reached when the installed version is equal or newer once
                                    // its suffix is stripped but the strings differ, for example
                                    // 3.0.7 against 3.0.6, or "1.2.6-pre" against "1.2.6".
                                    Debug.Log($"Package '{existingPackage.name}@{existingPackage.version}' is currently installed. The recommended version is '{package.version}'");
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("An error occurred querying the package manager. Unable to ensure the mod project is configured correctly.");
                        Debug.LogError(_packageListRequest.Error.message);
                    }

                    // Clearing the listing hands later ticks to the queue; after a failed listing
                    // the queue is empty, so the next tick unhooks the handler.
                    _packageListRequest = null;
                }
            }
            else if (_packageRequest != null)
            {
                if (_packageRequest.IsCompleted)
                {
                    // The console is cleared after each finished add or remove, before its result
                    // is logged.
                    ClearLog();

                    // Only AddRequest and RemoveRequest are created below; any other Request
                    // subtype throws.
                    var isAddRequest = _packageRequest is AddRequest ? true :
                        _packageRequest is RemoveRequest ? false :
                        throw new NotSupportedException($"Request type {_packageRequest.GetType().FullName} is not supported");

                    if (_packageRequest.Status == StatusCode.Success)
                    {
                        var descriptor = isAddRequest ? "installed" : "removed";
                        Debug.Log($"Package '{_packageRequestId}' {descriptor} successfully.");
                    }
                    else
                    {
                        var descriptor = isAddRequest ? "install" : "remove";
                        Debug.LogError($"Failed to {descriptor} package '{_packageRequestId}'");
                    }

                    // Clearing both fields lets the next tick start the next queued action.
                    _packageRequestId = null;
                    _packageRequest = null;
                }
            }
            else if (_packagesPendingAction.Count > 0)
            {
                // Taking from the front keeps actions in list order, and only one request is in
                // flight at a time.
                var pendingPackage = _packagesPendingAction[0];
                _packagesPendingAction.RemoveAt(0);
                if (pendingPackage.type == PackageType.Required)
                {
                    // Adds use "name@version", which installs exactly the listed version, while
                    // removes take the bare name.
                    _packageRequestId = $"{pendingPackage.name}@{pendingPackage.version}";
                    _packageRequest = Client.Add(_packageRequestId);
                    Debug.Log($"Installing package '{_packageRequestId}'");
                }
                else if (pendingPackage.type == PackageType.Prohibited)
                {
                    _packageRequestId = $"{pendingPackage.name}";
                    _packageRequest = Client.Remove(_packageRequestId);
                    Debug.Log($"Removing package '{_packageRequestId}'");
                }
            }
            else
            {
                // With no request in flight and nothing queued, polling stops until the next
                // domain reload.
                EditorApplication.update -= EditorUpdate;
            }
        }

        /// <summary>
        /// Non-null only while the initial package listing is outstanding.
        /// </summary>
        private static ListRequest _packageListRequest;
        /// <summary>
        /// The single add or remove in flight; _packageRequestId holds its identifier for the log
        /// messages.
        /// </summary>
        private static Request _packageRequest;
        private static string _packageRequestId;
        private static List<(string name, string version, PackageType type)> _packages;
        /// <summary>
        /// Initialized inline, which runs before the static constructor body, so it exists before
        /// EditorUpdate can add to it.
        /// </summary>
        private static List<(string name, string version, PackageType type)> _packagesPendingAction = new();
    }
}
