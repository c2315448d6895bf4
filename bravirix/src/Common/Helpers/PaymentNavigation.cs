/*
 * Sends the user to payment for a course or a lesson, chosen by device idiom. On a tablet it
 * navigates to the payment page and fills in the view model the navigation returns. Elsewhere it
 * raises the popup interaction, passing a callback that sets the popup's fields. OpenLesson picks
 * between the lesson route and lesson payment, based on whether the lesson is available.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using bravirix.ViewModels;
using bravirix.ViewModels.Cells.Courses;
using bravirix.ViewModels.PagesViewModels;
using Xamarin.Forms;

namespace bravirix.Common.Helpers
{
    /// <summary>
    /// Opens the payment of a course or a lesson: the popup on a phone, the page on a tablet.
    /// </summary>
    public static class PaymentNavigation
    {
        /// <summary>
        /// Route name handed to Interactions.Navigate for the tablet payment page.
        /// </summary>
        public const string COURSE_PAYMENT_PAGE = "CoursePaymentPage";

        public static async Task OpenCoursePayment(int courseId, string title, int price, int period, string design, bool subscriptionState)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // Fields are filled only when the navigation yields a CoursePaymentPageViewModel;
                // any other result leaves nothing set.
                if (await Interactions.Navigate.Handle(COURSE_PAYMENT_PAGE) is CoursePaymentPageViewModel vm)
                {
                    vm.CourseId = courseId.ToString();
                    vm.IsCoursePayment = true;
                    vm.Title = title;
                    vm.Price = price;
                    vm.Period = period;
                    vm.SubscriptionState = subscriptionState;
                    vm.Design = design;
                    // Executed after every field is assigned. Subscribe is what starts the
                    // ReactiveCommand's execution.
                    vm.ReloadContentCommand.Execute(false).Subscribe();
                }
                return;
            }

            // The popup is configured inside the callback given to the interaction handler, rather
            // than through a returned view model.
            await Interactions.Popup<CoursePaymentPopupViewModel>.Interaction.Handle(popup =>
            {
                popup.CourseId = courseId.ToString();
                popup.IsCoursePayment = true;
                popup.Title = title;
                popup.Price = price;
                popup.Period = period;
                popup.SubscriptionState = subscriptionState;
                popup.Design = design;
            });
        }

        /// <summary>
        /// Opens a lesson of the course, or the lesson's payment while it is not paid for.
        /// </summary>
        public static async Task OpenLesson(string courseId, LessonItemViewModel lesson)
        {
            if (lesson.IsNotAvailableLesson)
            {
                await OpenLessonPayment(lesson.LessonId, lesson.Title, lesson.Lesson.Price);
                return;
            }

            // For example, course "3" and lesson 12 give the LESSONPAGE route followed by
            // ?course_id=3&lesson_id=12.
            await Interactions.Navigate.Handle($"{Routes.LESSONPAGE}?course_id={courseId}&lesson_id={lesson.LessonId}");
        }

        public static async Task OpenLessonPayment(int lessonId, string title, int price)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                if (await Interactions.Navigate.Handle(COURSE_PAYMENT_PAGE) is CoursePaymentPageViewModel vm)
                {
                    // Unlike course payment, only the page id, title and price are set here, and
                    // no reload is executed.
                    vm.PageId = lessonId.ToString();
                    vm.Title = title;
                    vm.Price = price;
                }
                return;
            }

            await Interactions.Popup<CoursePaymentPopupViewModel>.Interaction.Handle(popup =>
            {
                popup.PageId = lessonId.ToString();
                popup.IsLessonPayment = true;
                popup.Title = title;
                popup.Price = price;
                // Lesson payment fixes the period at 1, where course payment passes the caller's
                // period.
                popup.Period = 1;
            });
        }
    }
}
