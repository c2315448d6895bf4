// Part of the app's own control library (UILibrary): the input features of an entry.
using System;

namespace Ascetic.UI
{
    /// <summary>
    /// What an entry holds and how it behaves. Single values pick the keyboard
    /// (BasePlainEditor); Password and Capitalize are tested as bits (FlagToBool,
    /// BasePlainEditor.EntryIs), so they can be combined with the others.
    /// </summary>
    [Flags]
    public enum EntryDataFeatures
    {
        None = 0,
        Simple = 1,
        Email = 2,
        Phone = 4,
        Number = 8,
        Password = 16,
        Capitalize = 32
    }
}
