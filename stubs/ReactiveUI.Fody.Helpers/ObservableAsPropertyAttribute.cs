// Stand-in for the ReactiveUI.Fody package: [ObservableAsProperty] marks a getter-only
// auto-property that ToPropertyEx feeds; no weaving is needed for it.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ObservableAsPropertyAttribute : Attribute
    {
    }
}
