/*
 * Code-behind that builds the XAML markup, then hands its inner entry to the base class and
 * listens for text changes.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BorderedEntry : BasePlainEntry
    {
        public BorderedEntry()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates the named entry from the markup.
            Inputtable = entry;
            entry.TextChanged += Entry_TextChanged;
        }
    }
}
