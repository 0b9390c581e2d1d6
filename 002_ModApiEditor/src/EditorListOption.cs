using System;

namespace ModApi.Editor
{
    /// <summary>
    /// Flags: options are combined with bitwise OR and tested one bit at a time. The combined
    /// members are plain literals rather than OR expressions, so they must be kept in step with the
    /// single bits by hand. All (15) leaves out AddDeleteButtonsOnly (16).
    /// </summary>
    [Flags()]
    public enum EditorListOption
    {
        /// <summary>
        /// No options specified. Header and footer will be hidden.
        /// </summary>
        None = 0,
        /// <summary>
        /// Display the list size.
        /// </summary>
        ListSize = 1,
        /// <summary>
        /// Display the list label.
        /// </summary>
        ListLabel = 2,
        /// <summary>
        /// Display the element labels. 
        /// </summary>
        ElementLabels = 4,
        /// <summary>
        /// Display the buttons.
        /// </summary>
        Buttons = 8,
        /// <summary>
        /// Show only the add and delete buttons, hiding the duplicate and move buttons. 
        /// </summary>
        AddDeleteButtonsOnly = 16,
        /// <summary>
        /// Display default elements. (ListSize | ListLabel | ElementLabels)
        /// </summary>
        Default = 7,
        /// <summary>
        /// Display default elements without the element labels. (ListSize | ListLabel)
        /// </summary>
        NoElementLabels = 3,
        /// <summary>
        /// Display all elements. (ListSize | ListLabel | ElementLabels | Buttons)
        /// </summary>
        All = 15
    }
}
