// Stand-in for Mono.Android's Android.Runtime and the app's resource table: the attributes a
// Xamarin.Android build puts on the app's Resource class and on bound Java classes, and the table
// of resource ids (from the Resource class) with the resource files the app packs (embedded
// "Resources/<kind>/<name>.<ext>" files of the same assembly).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }

        public bool IsApplication { get; set; }
    }

    /// <summary>
    /// The Java class a .NET class binds ("android/widget/TextView"); the layout inflater finds
    /// the view class of an XML tag by it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// Does nothing in this stub, whereas in Mono.Android it calls UpdateIdValues on the
        /// application's Resource class so that library resource ids match the app's.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }

    internal static class ResourceTable
    {
        private static readonly object gate = new object();
        private static Dictionary<int, (string Kind, string Name, Assembly Assembly)> ids;
        private static Dictionary<string, Type> views;

        private static void Load()
        {
            lock (gate)
            {
                if (ids != null)
                {
                    return;
                }

                var table = new Dictionary<int, (string, string, Assembly)>();
                var classes = new Dictionary<string, Type>();
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
                {
                    foreach (var designer in assembly.GetCustomAttributes<ResourceDesignerAttribute>())
                    {
                        var resource = assembly.GetType(designer.FullName);
                        foreach (var kind in resource?.GetNestedTypes() ?? Type.EmptyTypes)
                        {
                            foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                            {
                                table[(int)field.GetValue(null)] = (kind.Name.ToLowerInvariant(), field.Name, assembly);
                            }
                        }
                    }

                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(t => t != null).ToArray();
                    }

                    foreach (var type in types)
                    {
                        var register = type.GetCustomAttribute<RegisterAttribute>(false);
                        if (register != null && typeof(Android.Views.View).IsAssignableFrom(type))
                        {
                            classes[register.Name.Replace('/', '.')] = type;
                        }
                    }
                }

                views = classes;
                ids = table;
            }
        }

        private static (string Kind, string Name, Assembly Assembly) Entry(int id, string kind)
        {
            Load();
            if (!ids.TryGetValue(id, out var entry) || entry.Kind != kind)
            {
                throw new Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{id:x} type #{kind} is not valid");
            }

            return entry;
        }

        public static int Id(string name)
        {
            return Id("id", name);
        }

        public static int Id(string kind, string name)
        {
            Load();
            return ids.First(e => e.Value.Kind == kind && e.Value.Name == name).Key;
        }

        public static string Name(int id, string kind)
        {
            return Entry(id, kind).Name;
        }

        public static Stream Open(int id, string kind, string extension)
        {
            var entry = Entry(id, kind);
            var file = entry.Assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n.StartsWith("Resources/" + kind, StringComparison.Ordinal) && n.EndsWith("/" + entry.Name + extension, StringComparison.Ordinal));
            if (file == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException($"File res/{kind}/{entry.Name}{extension} from resource ID #0x{id:x} is not packed");
            }

            return entry.Assembly.GetManifestResourceStream(file);
        }

        public static XDocument Layout(int id)
        {
            using (var stream = Open(id, "layout", ".xml"))
            {
                return XDocument.Load(stream);
            }
        }

        /// <summary>
        /// The view class of a layout tag: a plain name is looked up in android.widget and
        /// android.view, a dotted one as it is.
        /// </summary>
        public static Type ViewType(string tag)
        {
            Load();
            foreach (var name in tag.Contains('.') ? new[] { tag } : new[] { "android.widget." + tag, "android.view." + tag })
            {
                if (views.TryGetValue(name, out var type))
                {
                    return type;
                }
            }

            return null;
        }
    }
}

namespace Android.Content.Res
{
    using Android.Graphics.Drawables;
    using Android.Runtime;

    public class DisplayMetrics
    {
        /// <summary>
        /// This stub always reports 2.625, whereas Android reports the density of the device's
        /// screen.
        /// </summary>
        public float Density { get; set; } = 2.625f;
    }

    public class Resources
    {
        /// <summary>
        /// On Android, Resources.System holds only system resources. In this stub, this single
        /// shared instance also serves the app's own drawables and mipmaps.
        /// </summary>
        public static Resources System { get; } = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        /// <summary>
        /// A drawable or mipmap resource packed with the app (a PNG file).
        /// </summary>
        public Drawable GetDrawable(int id)
        {
            // This stub only handles PNG files, looked up under mipmap first and then drawable,
            // and gives a BitmapDrawable naming the file. Android also inflates XML drawables.
            var kind = ResourceTableKind(id);
            using (var stream = ResourceTable.Open(id, kind, ".png"))
            {
                return new BitmapDrawable(ResourceTable.Name(id, kind) + ".png");
            }
        }

        private static string ResourceTableKind(int id)
        {
            try
            {
                ResourceTable.Name(id, "mipmap");
                return "mipmap";
            }
            catch (NotFoundException)
            {
                return "drawable";
            }
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}
