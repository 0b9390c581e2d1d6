using UnityEngine;

namespace Dorteria.ModTools.Attributes
{
    /// <summary>
    /// Marks a serialized field whose inspector label is not shown, such as the asset lists of the
    /// mod data, which the mod builder window draws under its own headings.
    /// </summary>
    public class HideInspectorLabelAttribute : PropertyAttribute
    {
    }
}
