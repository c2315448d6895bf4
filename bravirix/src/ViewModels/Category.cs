/*
 * Holds one category's display data; only Counter and Type notify bound views when set, through
 * setters Fody weaves from [Reactive].
 */
using bravirix.ViewModels.ItemsViewModels.Courses;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;

namespace bravirix.ViewModels
{
    public class Category : ReactiveObject
    {
        /// <summary>
        /// Plain auto-property, so views bound to it won't refresh if it changes later.
        /// </summary>
        public string CategoryName { get; set; }
        [Reactive]
        public string Counter { get; set; }

        [Reactive]
        public TypeOfWidget Type { get; set; }

        public string Alias { get; set; }
    }
}
