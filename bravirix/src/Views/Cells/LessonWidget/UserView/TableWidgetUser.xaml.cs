/*
 * Renders a jagged array of table items as a bordered grid. When the bound source changes, the
 * static callback rebuilds the grid's rows, columns and cell views from the incoming value. Each
 * cell is its own small grid holding border lines and a centered, wrapping label.
 */
using bravirix.ViewModels.ItemsViewModels.Courses;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells.LessonWidget.UserView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TableWidgetUser : ContentView
    {
        /// <summary>
        /// Registered with a propertyChanging callback, so the grid is rebuilt from the incoming
        /// value before that value is stored. The default binding mode is two-way.
        /// </summary>
        public static readonly BindableProperty TableSourceProperty =
            BindableProperty.Create(nameof(TableSource), typeof(TableItem[][]), typeof(TableWidgetUser), null, BindingMode.TwoWay, propertyChanging: TableSourcePropertyChanging);

        public TableItem[][] TableSource
        {
            get { return (TableItem[][])GetValue(TableSourceProperty); }
            set { SetValue(TableSourceProperty, value); }
        }

        /// <summary>
        /// A null source, or one with no rows, leaves the grid with no children. It keeps the
        /// earlier row and column definitions, because those are replaced only in the non-empty
        /// branch.
        /// </summary>
        static void TableSourcePropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            TableItem[][] items = (TableItem[][])newValue;

            if (bindable is TableWidgetUser tableWidget)
            {
                // The cells of a previous source are dropped before the new ones are added.
                tableWidget.tableGrid.Children.Clear();
                RowDefinitionCollection rowDefinitions = new RowDefinitionCollection();
                ColumnDefinitionCollection columnDefinitions = new ColumnDefinitionCollection();

                if (items != null && items.Length > 0)
                {
                    // One auto-height row per outer array entry, so each row grows to fit its
                    // tallest label.
                    for (var i = 0; i < items.Length; i++)
                    {
                        rowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    }

                    // The column count comes from the first row alone, and both branches give an
                    // equal star width. For example, a first row of three cells yields three
                    // columns of a third each. Entries of the first row must be non-null.
                    for (var i = 0; i < items[0].Length; i++)
                    {
                        if (items[0][i].Cell == string.Empty || items[0][i].Cell == null)
                        {
                            columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        }
                        else
                        {
                            columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        }
                    }

                    // Assigning new collections replaces any definitions left from an earlier
                    // source rather than appending to them.
                    tableWidget.tableGrid.RowDefinitions = rowDefinitions;
                    tableWidget.tableGrid.ColumnDefinitions = columnDefinitions;

                    for (var i = 0; i < items.Length; i++)
                    {
                        for (var j = 0; j < items[i].Length; j++)
                        {
                            Grid cell = new Grid
                            {
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                BackgroundColor = Color.Transparent
                            };
                            // Only the first row gets a solid top rule, which gives the table one
                            // top border instead of a line between every pair of rows. The
                            // "FifthColor" resource must be present in the application resources.
                            if (i == 0)
                            {
                                cell.Children.Add(new BoxView
                                {
                                    VerticalOptions = LayoutOptions.Start,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    HeightRequest = 1,
                                    BackgroundColor = (Color)Application.Current.Resources["FifthColor"],
                                });
                            }
                            // The last cell of a row gets only the dashed bottom line, while every
                            // other cell also gets a solid right edge as a column separator. In a
                            // 2×2 table, cell (0,0) has top, right and bottom lines, and cell
                            // (1,1) has only the dashed bottom.
                            if (j == items[i].Length - 1)
                            {
                                cell.Children.Add(new DashedLineView
                                {
                                    VerticalOptions = LayoutOptions.End,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    LineColor = (Color)Application.Current.Resources["FifthColor"],
                                    HeightRequest = 1
                                });
                            }
                            else
                            {
                                cell.Children.Add(new BoxView
                                {
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.End,
                                    WidthRequest = 1,
                                    BackgroundColor = (Color)Application.Current.Resources["FifthColor"],
                                });
                                cell.Children.Add(new DashedLineView
                                {
                                    VerticalOptions = LayoutOptions.End,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    LineColor = (Color)Application.Current.Resources["FifthColor"],
                                    HeightRequest = 1
                                });
                            }
                            // Added last, so the label is drawn above the border views. The text
                            // wraps and is capped at eight lines.
                            cell.Children.Add(new Label
                            {
                                Margin = 10,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                LineBreakMode = LineBreakMode.WordWrap,
                                MaxLines = 8,
                                Text = items[i][j].Cell
                            });
                            // The inner index j is the column and the outer index i is the row,
                            // matching the column count taken from the first row.
                            tableWidget.tableGrid.Children.Add(cell, j, i);
                        }
                    }
                }
            }
        }

        public TableWidgetUser()
        {
            InitializeComponent();
        }
    }
}
