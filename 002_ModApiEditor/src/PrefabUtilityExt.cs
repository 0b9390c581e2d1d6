namespace ModApi.Editor
{
    using System;
    using UnityEditor;
    using UnityEditor.Experimental.SceneManagement;
    using UnityEngine;

    /// <summary>
    /// Represents extended prefab utilities.
    /// </summary>
    public static class PrefabUtilityExt
    {
        /// <summary>
        /// Determines whether the specified game object is part of a prefab stage.
        /// </summary>
        /// <param name="obj">The object to check.</param>
        /// <returns>True if the object is part of a prefab stage; otherwise, false.</returns>
        public static bool IsInPrefabStage(GameObject obj)
        {
            // Any object inside an open prefab stage counts, not only its root.
            return PrefabStageUtility.GetPrefabStage(obj) != null;
        }

        /// <summary>
        /// Determines whether the specified game object is the root of a prefab stage.
        /// </summary>
        /// <param name="obj">The object to check.</param>
        /// <returns>True if the object is the root of a prefab stage; otherwise, false.</returns>
        public static bool IsPrefabStageRoot(GameObject obj)
        {
            // Checked first because the next step reads obj.transform.
            if (obj == null)
            {
                return false;
            }

            // A stage root has no parent, so any parented object is rejected without querying the
            // stage.
            if (obj.transform.parent != null)
            {
                return false;
            }

            PrefabStage prefabStage = PrefabStageUtility.GetPrefabStage(obj);
            return prefabStage != null;
        }

        /// <summary>
        /// Saves the prefab stage for the specified game object.
        /// </summary>
        /// <param name="obj">The game object for which to save the prefab stage.</param>
        /// <exception cref="InvalidOperationException">Unable to save the prefab because the specified
        /// game object is not part of a prefab stage.</exception>
        public static void SavePrefabStage(GameObject obj)
        {
            PrefabStage prefabStage = PrefabStageUtility.GetPrefabStage(obj);
            if (prefabStage == null)
            {
                throw new InvalidOperationException("Unable to save the prefab because the specified game object is not part of a prefab stage.");
            }

            bool success;
            // Writes the stage contents back to the prefab asset the stage was opened from.
            PrefabUtility.SaveAsPrefabAsset(prefabStage.prefabContentsRoot, prefabStage.assetPath, out success);
            if (!success)
            {
                throw new Exception("An error occurred saving the prefab.");
            }

            // Cleared only after a successful save, so the stage stops reporting unsaved changes.
            // On failure the exception leaves it dirty.
            prefabStage.ClearDirtiness();
        }
    }
}
