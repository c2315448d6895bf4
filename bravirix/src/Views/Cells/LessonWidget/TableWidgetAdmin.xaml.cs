/*
 * Draws a two-dimensional array of table items as a bordered grid of centered text cells, one grid
 * cell per item. The TableSource bindable property holds the array, and each new value triggers a
 * static change callback. That callback rebuilds the grid's rows, columns and cells from scratch.
 * The tableGrid it fills comes from the XAML that the constructor loads.
 */
using System.Reactive.Linq;
using bravirix.ViewModels.ItemsViewModels.Courses;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells.LessonWidget
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TableWidgetAdmin : ContentView
    {
        /// <summary>
        /// Two-way bindable property whose change callback, TableSourcePropertyChanged, rebuilds
        /// the grid each time a new array is assigned.
        /// </summary>
        public static readonly BindableProperty TableSourceProperty =
    BindableProperty.Create("TableSource", typeof(TableItem[][]), typeof(TableWidgetAdmin), null,
    BindingMode.TwoWay, null, null, TableSourcePropertyChanged);

        /// <summary>
        /// Outer array is the rows and each inner array the cells of one row, read by the callback
        /// as items[row][column].
        /// </summary>
        public TableItem[][] TableSource
        {
            get => (TableItem[][])GetValue(TableSourceProperty);
            set => SetValue(TableSourceProperty, value);
        }
        /// <summary>
        /// Casts the new value, then for a non-null source replaces the row and column definitions
        /// and adds one cell container per item at its row and column.
        /// </summary>
        static void TableSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var items = (TableItem[][])newValue;
            if (bindable is TableWidgetAdmin tableWidget)
            {
                // The cells of a previous source are dropped before the new ones are added.
                tableWidget.tableGrid.Children.Clear();
                // Fresh collections are assigned as a whole below, so the old definitions are not
                // reused or appended to.
                var rows = new RowDefinitionCollection();
                var columns = new ColumnDefinitionCollection();

                // A null source leaves the grid's existing rows and columns as they are.
                if (items != null)
                {
                    for (int i = 0; i < items.Length; i++)
                    {
                        rows.Add(new RowDefinition { Height = GridLength.Auto });
                    }
                    // The column count comes from the first row only, and star width gives each
                    // column an equal share, e.g. three items in row 0 makes three columns of a
                    // third of the width each.
                    for (int j = 0; j < items[0].Length; j++)
                    {
                        columns.Add(new ColumnDefinition { Width = GridLength.Star });
                    }
                    tableWidget.tableGrid.RowDefinitions = rows;
                    tableWidget.tableGrid.ColumnDefinitions = columns;
                    for (int i = 0; i < items.Length; i++)
                    {
                        for (int j = 0; j < items[i].Length; j++)
                        {
                            var cellGrid = new Grid
                            {
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                BackgroundColor = Color.Transparent
                            };
                            // Only first-row cells get a solid one-unit line along their top edge,
                            // forming the table's top border.
                            if (i == 0)
                            {
                                cellGrid.Children.Add(new BoxView{
                                                        VerticalOptions = LayoutOptions.Start,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                HeightRequest = 1,
                                BackgroundColor = (Color)Application.Current.Resources["FifthColor"]});
                            }
                            // In the last cell of each row no vertical divider is drawn on the
                            // right, so a 2x3 table has dividers after columns 0 and 1 only; every
                            // cell gets a dashed line along its bottom.
                            if (j == items[i].Length - 1)
                            {
                                cellGrid.Children.Add(new DashedLineView()
                                {
                                    VerticalOptions = LayoutOptions.End,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    LineColor = (Color)Application.Current.Resources["FifthColor"],
                                    HeightRequest = 1
                                });
                            }
                            else{
                                // Solid one-unit line at the cell's right edge, separating it from
                                // the next column.
                                cellGrid.Children.Add(new BoxView{
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.End,
                                WidthRequest = 1,
                                BackgroundColor = (Color)Application.Current.Resources["FifthColor"]});
                                cellGrid.Children.Add(new DashedLineView()
                                {
                                    VerticalOptions = LayoutOptions.End,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    LineColor = (Color)Application.Current.Resources["FifthColor"],
                                    HeightRequest = 1
                                });
                            }
                            // Added after the lines so it is drawn above them, with a 10-unit
                            // margin keeping the text off the borders; text wraps by word and
                            // stops at 8 lines.
                            cellGrid.Children.Add(new Label
                            {
                                Margin = 10,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                LineBreakMode = LineBreakMode.WordWrap,
                                MaxLines = 8,
                                Text = items[i][j].Cell
                            });
                            // Grid.Children.Add takes the column before the row: j is the column
                            // index, i is the row index.
                            tableWidget.tableGrid.Children.Add(cellGrid, j, i);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// InitializeComponent creates tableGrid from the XAML, which the change callback needs
        /// when a source is assigned.
        /// </summary>
        public TableWidgetAdmin()
        {
            InitializeComponent();
        }
    }
}
