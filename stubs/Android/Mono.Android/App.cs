// Stand-in for Mono.Android's Android.App, Android.Content and Android.OS: the activity
// life cycle that the host drives.
using System;

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Content
{
    public class Context
    {
    }

    public class ContextWrapper : Context
    {
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.OS;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : ContextWrapper
    {
        public Android.Views.LayoutInflater LayoutInflater
        {
            get { return new Android.Views.LayoutInflater(this); }
        }

        /// <summary>
        /// The host creates the activity as the OS would: OnCreate runs once.
        /// </summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }
    }
}
