namespace bravirix.Views.Controls
{
    /// <summary>
    /// One entry of a CustomPicker: its shown name and its number.
    /// </summary>
    public class Option
    {
        public string OptionName { get; set; }

        public int Number { get; set; }
    }
}
