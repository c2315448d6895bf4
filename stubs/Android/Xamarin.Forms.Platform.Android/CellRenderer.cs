// Stand-in for Xamarin.Forms' Android cell renderers: CellRenderer/ViewCellRenderer (GetCell asks
// GetCellCore for the row's native view, an INativeElementView), ExportRenderer, ToAndroid(), and
// the list side that looks up the renderer registered for a cell type and keeps each cell's
// native row, so the screen shows that row in place of the cell.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Views;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public class CellRenderer : IRegisterable
    {
        public AView GetCell(Cell item, AView convertView, ViewGroup parent, Context context)
        {
            return GetCellCore(item, convertView, parent, context);
        }

        protected virtual AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context)
        {
            return null;
        }
    }

    public class ViewCellRenderer : CellRenderer
    {
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            return new global::Android.Graphics.Color(unchecked((int)((uint)(self.A * 255) << 24 | (uint)(self.R * 255) << 16 | (uint)(self.G * 255) << 8 | (uint)(self.B * 255))));
        }
    }

    /// <summary>
    /// The list side of the native cells: the list's adapter holds one renderer per renderer type
    /// and asks it once for each cell's row.
    /// </summary>
    internal static class NativeCells
    {
        private static bool registered;
        private static ConditionalWeakTable<Cell, AView> rows = new ConditionalWeakTable<Cell, AView>();
        private static ConditionalWeakTable<Element, Dictionary<Type, CellRenderer>> adapters = new ConditionalWeakTable<Element, Dictionary<Type, CellRenderer>>();

        public static void Reset()
        {
            rows = new ConditionalWeakTable<Cell, AView>();
            adapters = new ConditionalWeakTable<Element, Dictionary<Type, CellRenderer>>();
        }

        /// <summary>
        /// The native row of a cell (of the list) whose type has a registered renderer, or null.
        /// </summary>
        public static AView RowOf(Cell cell, Element list)
        {
            if (rows.TryGetValue(cell, out var row))
            {
                return row;
            }

            if (!registered)
            {
                Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
                registered = true;
            }

            var type = Registrar.Registered.GetHandlerType(cell.GetType());
            if (type == null || !typeof(CellRenderer).IsAssignableFrom(type))
            {
                return null;
            }

            var renderers = adapters.GetOrCreateValue(list ?? cell);
            if (!renderers.TryGetValue(type, out var renderer))
            {
                renderer = (CellRenderer)Activator.CreateInstance(type);
                renderers[type] = renderer;
            }

            row = renderer.GetCell(cell, null, null, Forms.Context);
            rows.Add(cell, row);
            return row;
        }
    }
}

namespace Xamarin.Forms
{
    /// <summary>
    /// Registers a renderer for an element type (assembly-wide), as Xamarin.Forms' Android platform
    /// does.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
