/*
 * Marker interfaces that add nothing to ReactiveUI's IViewFor; T must be a reference type.
 */
using ReactiveUI;

namespace bravirix.Views
{
    public interface IBasePopup<T> : IViewFor<T> where T : class
    {
    }

    public interface IBaseBackdrop<T> : IViewFor<T> where T : class
    {
    }
}
