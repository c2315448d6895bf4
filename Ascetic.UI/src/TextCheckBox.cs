using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Ascetic.UI
{
    /// <summary>
    /// Элемент управляения TextCheckBox.
    /// Представляет собой комбинацию из Label и CustomCheckBox.
    /// Клик  Label'у вызывает клик СustomCheckBox, что вызывает установку значения IsChecked.
    /// Соотвественнно меняется стиль Label'a.
    /// </summary>
    public class TextCheckBox : CustomCheckBox
    {
        private Label label;

        /// <summary>
        /// Стиль текста для состояния Checked.
        /// </summary>
        public Style CheckedTextStyle { get; } = (Style)Application.Current.Resources["CheckedLabelStyle"];

        /// <summary>
        /// Стиль текста для состояния Unchecked.
        /// </summary>
        public Style UncheckedTextStyle { get; } = (Style)Application.Current.Resources["UncheckedLabelStyle"];

        /// <summary>
        /// Конструктор TextCheckBox.
        /// </summary>
        public TextCheckBox()
            :base()
        {
            // Construction needs Application.Current with UncheckedLabelStyle and
            // CheckedLabelStyle resources. The property initializers look both up before this body
            // runs. The label starts unchecked-styled and changes only when IsChecked raises a
            // change.
            label = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions   = LayoutOptions.Center,
                Style             = (Style)Application.Current.Resources["UncheckedLabelStyle"],
                LineBreakMode     = LineBreakMode.NoWrap
            };
            // With the control itself as context, the Text path binds to this control's Text, not
            // to whatever context is inherited.
            label.BindingContext = this;
            label.SetBinding(Label.TextProperty, nameof(Text));           
            Content = label; 
        }

        /// <summary>
        /// Вызов реакции на изменения свойств.
        /// В нашем случае при изменении свойства IsChecked меняется стиль Label.
        /// </summary>
        /// <param name="propertyName"></param>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // This matches the literal name, so only a change notification for IsChecked restyles
            // the label.
            if (propertyName == "IsChecked")
            {                
                label.Style = IsChecked ? CheckedTextStyle : UncheckedTextStyle;
            }
        }

        /// <summary>
        /// Значение прикрепленного к Label свойстива.
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Прикрепленное к Label свойство.
        /// </summary>
        public static BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TextCheckBox), null, BindingMode.OneWay, null, null, null, null, null);
    }
}
