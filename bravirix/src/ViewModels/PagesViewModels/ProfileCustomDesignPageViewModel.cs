/*
 * Holds the eight colour slots of a user design for editing. The constructor fills ColorCodeList
 * with copies of the defaults. Setting UserDesign to a design whose CustomDesign is non-null and
 * has eight entries replaces that list through SetColors and clears IsFirstStart. SetColorCommand
 * edits one entry through a popup. SaveCommand writes the list back into UserDesign and navigates
 * away. ResetSettingsCommand restores the defaults after the user confirms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Models.RestResponse;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace bravirix.ViewModels.PagesViewModels
{
	public class ProfileCustomDesignPageViewModel : BasePageViewModel
	{
		public Action ActionOnSave;
		public Action ActionOnAppearing;
		[Reactive] public bool IsFirstStart { get; set; }
		[Reactive] public UserDesignModel UserDesign { get; set; }
		[Reactive] public List<ItemColor> ColorCodeList { get; set; }
		public List<ItemColor> DefaultColorCodeList { get; set; }
		[Reactive] public double FrameHeight { get; set; }
		[Reactive] public double FrameRadius { get; set; }
		public Interaction<string, Unit> SuccessInteraction { get; }
		public ReactiveCommand<Unit, Unit> SaveCommand { get; }
		public ReactiveCommand<Unit, Unit> ResetSettingsCommand { get; }
		public ReactiveCommand<ItemColor, Unit> SetColorCommand { get; }

		public ProfileCustomDesignPageViewModel()
		{
			// The app's default colours, in slot order (the same as Extensions.SetCustomColor's
			// default design).
			DefaultColorCodeList = new[] { "#D9E3E3", "#000000", "#32E388", "#FFFFFF", "#A9A9A8", "#6B32E3", "#F2512D", "#FFC632" }
				.Select(color => new ItemColor() { ColorCode = color }).ToList();
			// New ItemColor copies keep popup edits from changing DefaultColorCodeList, so a reset
			// can still rebuild from the original values.
			ColorCodeList = DefaultColorCodeList
				.Select(color => new ItemColor() { ColorCode = color.ColorCode }).ToList();
			IsFirstStart = true;

			SuccessInteraction = new Interaction<string, Unit>();
			SaveCommand = ReactiveCommand.CreateFromTask(Save);
			ResetSettingsCommand = ReactiveCommand.CreateFromTask(ResetSettings);
			SetColorCommand = ReactiveCommand.CreateFromObservable<ItemColor, Unit>(SetColorHandle);
			ReloadContentCommand = ReactiveCommand.Create<bool>(ReloadContent);

			// Skips a null design and a design without CustomDesign.
			this.WhenAnyValue(vm => vm.UserDesign)
				.Where(design => design?.CustomDesign != null)
				.Subscribe(SetColors)
				.DisposeWith(SubscriptionDisposables);

			SetupErrors();
		}

		private void ReloadContent(bool forceUpdate)
		{

		}

		private async Task Save()
		{
			var colors = new Dictionary<string, string>();
			colors.Clear();
			var i = 1;

			// Keys are numbered from 1 in list order, so the third entry is stored as "color3".
			foreach (var item in ColorCodeList)
			{
				colors.Add($"color{i}", item.ColorCode);
				i++;
			}

			// Without a design or with a count other than eight, nothing is saved and the page
			// stays open.
			if (UserDesign != null && colors.Count == 8)
			{
				UserDesign.CustomDesign = colors;
				ActionOnSave?.Invoke();
				await Interactions.Navigate.Handle("..");
			}
		}

		private async Task ResetSettings()
		{
			var confirmArgs = new ConfirmArgs(
				body: Extensions.TryTranslate("Edits_ClearColors") ?? "",
				title: string.Empty,
				okText: Extensions.TryTranslate("Profile_Yes") ?? "",
				cancelText: Extensions.TryTranslate("Edits_No") ?? ""
			);

			// The list is replaced only when the confirm interaction returns true.
			if (await Interactions.Confirms.Handle(confirmArgs))
			{
				ColorCodeList = DefaultColorCodeList
					.Select(color => new ItemColor() { ColorCode = color.ColorCode }).ToList();
			}
		}

		public override void OnAppearing()
		{
			// ActionOnAppearing runs only after SetColors has loaded an eight-colour design.
			if (!IsFirstStart) ActionOnAppearing?.Invoke();
			_isAppearing.OnNext(true);
		}

		public override void OnDisappearing()
		{
			_isAppearing.OnNext(false);
		}

		private IObservable<Unit> SetColorHandle(ItemColor itemColor)
		{
			return Interactions.Popup<SetColorPageViewModel>.Interaction.Handle(vm =>
			{
				vm.Color = Color.FromHex(itemColor.ColorCode);
				vm.ColorHex = itemColor.ColorCode;

				// Only the first CloseCommand result is used, and a null result leaves the entry's
				// colour unchanged.
				vm.CloseCommand
					.Take(1)
					.Where(x => x != null)
					.Select(x => (Color) x)
					.Subscribe(color =>
					{
						// The tapped entry takes the colour, even where another shares its code.
						itemColor.ColorCode = color.ToRGBHex();
					});
			});
		}

		private async void SetColors(UserDesignModel userDesign)
		{
			// With any other count, the current list and IsFirstStart stay as they are.
			if (userDesign.CustomDesign.Count == 8)
			{
				ColorCodeList.Clear();
				// Slots follow the dictionary's enumeration order, not the numbers in its keys.
				ColorCodeList = userDesign.CustomDesign.Select(x => new ItemColor()
				{
					ColorCode = x.Value
				}).ToList();
				IsFirstStart = false;
			}
		}
	}
}
