using System;
using System.IO;
using System.Reactive.Linq;
using System.Reactive;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Models.RestResponse;
using bravirix.Rest.Api;
using bravirix.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// A new course: its name and a cover picked from the gallery and cropped to the cover frame's
    /// ratio; Next creates it on the server and opens its structure.
    /// </summary>
    public class CreateCoursePageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Width to height of the cover frame on the page.
        /// </summary>
        public const double CoverRatio = 2.2887;

        private readonly ICoursesApi coursesApi;
        private byte[] cover;

        [Reactive] public string CourseName { get; set; }

        [Reactive] public ImageSource Image { get; set; }

        public ReactiveCommand<Unit, Unit> ChangeImageCommand { get; }

        public ReactiveCommand<Unit, Unit> NavigateToBackCommand { get; }

        public ReactiveCommand<Unit, Unit> NavigateToNextPageCommand { get; }

        public CreateCoursePageViewModel()
        {
            coursesApi = Locator.Current.GetService<ICoursesApi>();

            ChangeImageCommand = ReactiveCommand.CreateFromTask(ChangeImage);
            NavigateToBackCommand = ReactiveCommand.Create(GoBack);
            NavigateToNextPageCommand = ReactiveCommand.CreateFromTask(CreateCourse);
            NavigateToNextPageCommand.IsExecuting.BindTo(this, vm => vm.IsBusy);

            // The photo editor hands the cropped JPEG back to the page it was opened for.
            MessagingCenter.Subscribe<PhotoEditorPageViewModel, byte[]>(this, nameof(CreateCoursePage), (sender, image) => SetCover(image));

            SetupErrors();
        }

        private async Task ChangeImage()
        {
            var photo = await MediaPicker.PickPhotoAsync();
            if (photo == null)
            {
                return;
            }

            var path = await Extensions.ImageTransform(photo);
            await Interactions.Navigate.Handle(Routes.GetPhotoeditorRouteRect(System.Uri.EscapeDataString(path), CoverRatio, 1, nameof(CreateCoursePage)));
        }

        private void SetCover(byte[] image)
        {
            cover = image;
            Image = ImageSource.FromStream(() => new MemoryStream(image));
        }

        private async Task CreateCourse()
        {
            Errors.Clear();
            if (string.IsNullOrWhiteSpace(CourseName))
            {
                Errors.Add("CreateCourse_EmptyName".TryTranslate());
                return;
            }

            var stream = cover != null ? new MemoryStream(cover) : null;
            var response = await RequestApi<Course>(() => coursesApi.UpdatePhoto(stream, CourseName.Trim()));
            if (response.IsSuccess)
            {
                // The structure page takes this page's place, so Back from it leads to the list.
                await Interactions.Navigate.Handle($"{Routes.BACK}/{Routes.EDITCOURSE_PAGE}?course_id={response.Result.Id}");
            }
        }
    }
}
