using System.Collections.Generic;
using ModApi.Craft.Parts;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Craft.Parts
{
    /// <summary>
    /// Represents a data set of 3d model import data.
    /// </summary>
    public class PartModelImportDataSet : ScriptableObject
    {
        /// <summary>
        /// Gets or sets the models.
        /// </summary>
        public List<PartModelImportData> Models
        {
            get => this._models;
            set => this._models = value;
        }

        /// <summary>
        /// Applies changes in the current instance.
        /// </summary>
        public void Apply()
        {
            foreach (var model in this.Models)
            {
                model.Apply();
            }
        }

        /// <summary>
        /// Refreshes the settings.
        /// </summary>
        public void Refresh()
        {
            if (this.Models != null)
            {
                // Entries without a model sort last and the rest by model name, so the inspector
                // list has a stable order.
                this.Models.Sort((x, y) =>
                {
                    if (x.Model == null)
                    {
                        if (y.Model == null) return 0;
                        return 1;
                    }
                    else if (y.Model == null) return -1;
                    return (x.Model.name??string.Empty).CompareTo(y.Model.name ?? string.Empty);
                });
            }

            // Throws when the list is null, because only the sort above is guarded.
            foreach (var model in this.Models)
            {
                model.Refresh();
            }
        }

        [SerializeField]
        private List<PartModelImportData> _models;

        /// <summary>
        /// Runs whenever the asset changes in the inspector, so added models get their mesh data
        /// filled in at once.
        /// </summary>
        private void OnValidate()
        {
            Refresh();
        }
    }
}
