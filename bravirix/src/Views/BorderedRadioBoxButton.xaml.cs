/*
 * A radio-style button view whose background colour shows the checked state. When IsChecked
 * changes, the property callback paints the inner CheckBoxButton with the checked or unchecked
 * colour. A click does not flip IsChecked itself; it only runs IsCheckedCommand, so the bound
 * command or view model must update IsChecked through the two-way binding to get the recolouring.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;

namespace bravirix.Views
{
	public partial class BorderedRadioBoxButton : ContentView
	{
		#region Bindable Properties

		public static readonly BindableProperty IsCheckedCommandProperty =
			BindableProperty.Create(nameof(IsCheckedCommand), typeof(ICommand), typeof(BorderedRadioBoxButton), default(ICommand), BindingMode.TwoWay);

		public ICommand IsCheckedCommand
		{
			get { return (ICommand)GetValue(IsCheckedCommandProperty); }
			set { SetValue(IsCheckedCommandProperty, value); }
		}

		public static BindableProperty IsCheckedProperty =
			BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(BorderedRadioBoxButton), false, propertyChanged: IsCheckedPropertyChanged, defaultBindingMode: BindingMode.TwoWay);

		public bool IsChecked
		{
			get { return (bool)GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }
		}

		/// <summary>
		/// This default is read from the current application's resources when the static field is
		/// initialised. An application with a "ThirdColor" resource must therefore be current
		/// before this type is first used.
		/// </summary>
		public static BindableProperty CheckedBackgroundColorProperty =
			BindableProperty.Create(nameof(CheckedBackgroundColor), typeof(Xamarin.Forms.Color), typeof(BorderedRadioBoxButton), (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["ThirdColor"], BindingMode.TwoWay);

		public Color CheckedBackgroundColor
		{
			get { return (Color)GetValue(CheckedBackgroundColorProperty); }
			set { SetValue(CheckedBackgroundColorProperty, value); }
		}

		public static BindableProperty UnCheckedBackgroundColorProperty =
			BindableProperty.Create(nameof(UnCheckedBackgroundColor), typeof(Xamarin.Forms.Color), typeof(BorderedRadioBoxButton), Color.Transparent, BindingMode.TwoWay);

		public Color UnCheckedBackgroundColor
		{
			get { return (Color)GetValue(UnCheckedBackgroundColorProperty); }
			set { SetValue(UnCheckedBackgroundColorProperty, value); }
		}
		#endregion

		public BorderedRadioBoxButton()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Colours are copied only at the moment IsChecked changes. Later edits to either colour
		/// property do not repaint the button until IsChecked flips again.
		/// </summary>
		private static void IsCheckedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var radioBoxButton = bindable as BorderedRadioBoxButton;
			if (radioBoxButton is not null)
			{
				if ((bool)newValue)
				{
					radioBoxButton.CheckBoxButton.BackgroundColor = radioBoxButton.CheckedBackgroundColor;
				}
				else
				{
					radioBoxButton.CheckBoxButton.BackgroundColor = radioBoxButton.UnCheckedBackgroundColor;
				}
			}
		}

		/// <summary>
		/// A null command is ignored. The command is always queried and run with a null parameter.
		/// </summary>
		public static void ExecuteCommand(ICommand command)
		{
			if (command == null)
			{
				return;
			}

			if (command.CanExecute(null))
			{
				command.Execute(null);
			}
		}

		private void CheckBoxButton_Clicked(object sender, EventArgs e)
		{
			ExecuteCommand(IsCheckedCommand);
		}
	}
}
