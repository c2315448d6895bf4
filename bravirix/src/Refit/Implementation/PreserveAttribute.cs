using System;

namespace bravirixRefitInternalGenerated
{
    /// <summary>
    /// Keeps the checked-in Refit client classes from being trimmed by a linker.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;

        public bool Conditional;
    }
}
