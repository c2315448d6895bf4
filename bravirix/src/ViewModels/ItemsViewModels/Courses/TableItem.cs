namespace bravirix.ViewModels.ItemsViewModels.Courses
{
    /// <summary>
    /// One table cell. Cell holds its text and is null where the JSON cell is null.
    /// </summary>
    public class TableItem
    {
        public string Cell { get; set; }
    }
}
