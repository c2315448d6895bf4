// Stand-in for Mono.Android's Android.Views: the view tree the native cells build (views with their
// id, tag, visibility, background and Click; view groups with their children) and LayoutInflater,
// which builds views from the app's own layout XML files.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Register("android/view/View")]
    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        /// <summary>
        /// Starts at 0 in this stub, whereas Android starts at View.NO_ID (-1). As a result,
        /// FindViewById(0) here matches any view whose id was never set.
        /// </summary>
        public int Id { get; set; }

        public object Tag { get; set; }

        public ViewStates Visibility { get; set; }

        public ViewGroup Parent { get; internal set; }

        public Drawable Background { get; private set; }

        public bool ClipToOutline { get; private set; }

        public Resources Resources
        {
            // Always the shared Resources.System in this stub, whatever the view's context, unlike
            // Android, which returns the context's resources.
            get { return Resources.System; }
        }

        public event EventHandler Click;

        /// <summary>
        /// Whether a Click handler is attached (the view reacts to a tap).
        /// </summary>
        public bool HasOnClickListeners
        {
            get { return Click != null; }
        }

        public bool PerformClick()
        {
            if (Click == null)
            {
                return false;
            }

            Click(this, EventArgs.Empty);
            return true;
        }

        public void SetBackground(Drawable background)
        {
            Background = background;
        }

        public void SetClipToOutline(bool clipToOutline)
        {
            ClipToOutline = clipToOutline;
        }

        public virtual View FindViewById(int id)
        {
            return Id == id ? this : null;
        }

        public T FindViewById<T>(int id) where T : View
        {
            return FindViewById(id) as T;
        }
    }

    [Register("android/view/ViewGroup")]
    public class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount
        {
            get { return children.Count; }
        }

        public View GetChildAt(int index)
        {
            return index >= 0 && index < children.Count ? children[index] : null;
        }

        public void AddView(View child)
        {
            if (child.Parent != null)
            {
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }

            child.Parent = this;
            children.Add(child);
        }

        /// <summary>
        /// This stub ignores width and height, whereas Android applies them to the child as its
        /// layout parameters.
        /// </summary>
        public void AddView(View child, int width, int height)
        {
            AddView(child);
        }

        public void RemoveAllViews()
        {
            foreach (var child in children)
            {
                child.Parent = null;
            }

            children.Clear();
        }

        public override View FindViewById(int id)
        {
            return base.FindViewById(id) ?? children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
        }
    }

    /// <summary>
    /// Builds views from the layout XML files of the app (its resources): each element becomes the
    /// view class registered for its tag ("LinearLayout" = android.widget.LinearLayout, a full
    /// name for library views), with its android:id, android:visibility, android:text,
    /// android:src and android:background.
    /// </summary>
    public class LayoutInflater
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";

        public LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        /// <summary>
        /// This stub reads the layout as plain XML text from an embedded file, not as compiled
        /// binary XML. Only id, visibility, text, src and background are applied.
        /// </summary>
        public View Inflate(int resource, ViewGroup root)
        {
            var layout = ResourceTable.Layout(resource);
            var view = Build(layout.Root);
            root?.AddView(view);
            return root ?? view;
        }

        private View Build(XElement element)
        {
            var type = ResourceTable.ViewType(element.Name.LocalName)
                ?? throw new InvalidOperationException($"Binary XML file: Error inflating class {element.Name.LocalName}");
            var view = (View)Activator.CreateInstance(type, Context);
            var id = (string)element.Attribute(XName.Get("id", AndroidNs));
            if (id != null)
            {
                view.Id = ResourceTable.Id(id.Substring(id.IndexOf('/') + 1));
            }

            switch ((string)element.Attribute(XName.Get("visibility", AndroidNs)))
            {
                case "gone":
                    view.Visibility = ViewStates.Gone;
                    break;
                case "invisible":
                    view.Visibility = ViewStates.Invisible;
                    break;
            }

            if (view is Android.Widget.TextView text)
            {
                text.Text = (string)element.Attribute(XName.Get("text", AndroidNs));
            }

            var src = (string)element.Attribute(XName.Get("src", AndroidNs));
            if (src != null && view is Android.Widget.ImageView image)
            {
                var reference = src.TrimStart('@').Split('/');
                image.SetImageDrawable(view.Resources.GetDrawable(ResourceTable.Id(reference[0], reference[1])));
            }

            if ((string)element.Attribute(XName.Get("background", AndroidNs)) != null)
            {
                // This stub ignores the attribute's value: any background gives a blank
                // GradientDrawable, with no colour or shape.
                view.SetBackground(new GradientDrawable());
            }

            foreach (var child in element.Elements())
            {
                ((ViewGroup)view).AddView(Build(child));
            }

            return view;
        }
    }
}
