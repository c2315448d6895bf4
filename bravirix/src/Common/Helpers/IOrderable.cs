/*
 * Lets an item be moved between two indexes and announces order changes through an event.
 */
using System;

namespace bravirix.Common.Helpers
{
    public interface IOrderable
    {
        event EventHandler OrderChanged;
        void ChangeOrdinal(int oldIndex, int newIndex);
    }

}
