namespace ModApi.Editor {
    using System;
    using UnityEditor;
    using UnityEditor.Experimental.SceneManagement;
    using UnityEngine;

    /// <summary>
    /// Provides extension methods for prefab methods.
    /// </summary>
    public static class PrefabUtilityExt {
        /// <summary>
        /// Returns true if the specified game object is in a prefab stage.
        /// </summary>
        /// <param name="obj">The game object.</param>
        public static bool IsInPrefabStage(GameObject obj) {
            var prefabStage = PrefabStageUtility.GetPrefabStage(obj);
            return prefabStage != null;
        }

        /// <summary>
        /// Only a parentless object inside a prefab stage counts as the root; null is treated as
        /// not a root.
        /// </summary>
        public static bool IsPrefabStageRoot(GameObject obj) {
            if (obj == null) {
                return false;
            }

            if (obj.transform.parent != null) {
                return false;
            }

            var prefabStage = PrefabStageUtility.GetPrefabStage(obj);
            return prefabStage != null;
        }

        public static void SavePrefabStage(GameObject obj) {
            var stage = PrefabStageUtility.GetPrefabStage(obj);
            if (stage == null) {
                throw new InvalidOperationException("Unable to save the prefab because the specified game object is not part of a prefab stage.");
            }

            // The whole stage contents are saved to the stage's asset path, not just the object
            // passed in.
            PrefabUtility.SaveAsPrefabAsset(stage.prefabContentsRoot, stage.prefabAssetPath, out bool success);

            if (!success) {
                throw new Exception("An error occurred saving the prefab.");
            }

            // Dirtiness is cleared only after a successful save, so a failed save keeps the
            // unsaved marker.
            stage.ClearDirtiness();
        }
    }
}
