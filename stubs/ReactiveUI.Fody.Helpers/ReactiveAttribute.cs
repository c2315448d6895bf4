// Stand-in for the ReactiveUI.Fody package: [Reactive] marks an auto-property whose setter the
// ReactiveUI.Fody weaver (stubs/ReactiveUI.Fody) rewrites to RaiseAndSetIfChanged.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
