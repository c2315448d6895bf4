namespace bravirix.Models.RestResponse
{
    public class Widget
    {
        public int WidgetId { get; set; }

        public int WidgetSort { get; set; }

        public int WidgetPoints { get; set; }

        public string WidgetType { get; set; }

        /// <summary>
        /// The widget's content JSON, read back by its type's content class.
        /// </summary>
        public object WidgetContent { get; set; }
    }
}
