/*
 * An asset holding the list of model import entries. Refresh sorts the entries by model name, with
 * empty model slots last, and refreshes each one; Apply writes each entry back to its importer.
 * OnValidate runs Refresh whenever Unity validates the asset, for example after an inspector edit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ModApi.Craft.Parts;
using UnityEditor;

namespace ModApi.Editor.Craft.Parts
{
    public class PartModelImportDataSet : ScriptableObject
    {
        [SerializeField]
        private List<PartModelImportData> _models;

        public List<PartModelImportData> Models
        {
            get { return _models; }
            set { _models = value; }
        }

        public void Apply()
        {
            if (Models == null)
            {
                return;
            }

            foreach (var model in Models)
            {
                model.Apply();
            }
        }

        public void Refresh()
        {
            if (Models != null)
            {
                // Null models sort after named ones, so [none, "B", "A"] becomes ["A", "B", none].
                Models.Sort((x, y) => {
                    if (x.Model == null)
                    {
                        if (y.Model == null)
                        {
                            return 0;
                        }
                        return 1;
                    }
                    else if (y.Model == null)
                    {
                        return -1;
                    }
                    return (x.Model.name ?? string.Empty).CompareTo(y.Model.name ?? string.Empty);
                });

                foreach (var model in Models)
                {
                    model.Refresh();
                }
            }
        }

        void OnValidate()
        {
            Refresh();
        }
    }

}
