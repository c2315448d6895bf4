/*
 * Drives the course details page and the course structure editor through the screen as the seeded
 * teacher or student, then checks what is shown, which routes are requested and what the in-memory
 * server state holds afterwards. Tests that only read use seeded course ids such as 1, 2, 3 and 4.
 * Tests that add, rename, delete or move sections and lessons first build a fresh course with
 * NewCourse. That course's id is recorded so Dispose can strip it again once the test ends. Every
 * read or write of AppHost.ServerState happens inside a lock on its Sync object, and each step on
 * the screen is followed by AppHost.Pump before the next step or assertion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using bravirix.Common.Helpers;
using bravirix.ViewModels.PagesViewModels;
using bravirix.Views;
using ReactiveUI;
using Server;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace bravirix.Tests
{
    /// <summary>
    /// The course contents (C7) and the course structure (C8).
    /// </summary>
    public class CourseContentsTests : IDisposable
    {
        /// <summary>
        /// Seeded accounts. NewCourse looks up the teacher by this address with Single, so exactly
        /// one seeded user must have it.
        /// </summary>
        private const string Teacher = "teacher@example.com";
        private const string Student = "student@example.com";

        /// <summary>
        /// Ids of the courses NewCourse built for this test. xUnit creates a new instance of the
        /// class for each test, so Dispose removes only the current test's courses.
        /// </summary>
        private readonly List<int> courses = new List<int>();

        /// <summary>
        /// The courses a test made for itself go, so other tests see the seed's courses only.
        /// </summary>
        public void Dispose()
        {
            lock (AppHost.ServerState.Sync)
            {
                var state = AppHost.ServerState;
                // Lessons, sections and memberships go before the courses they point to, so no
                // record is left referring to a removed course. A test that built no course has an
                // empty list and removes nothing.
                state.Lessons.RemoveAll(l => courses.Contains(l.CourseId));
                state.Sections.RemoveAll(s => courses.Contains(s.CourseId));
                state.Members.RemoveAll(m => courses.Contains(m.CourseId));
                state.Courses.RemoveAll(c => courses.Contains(c.Id));
            }
        }

        /// <summary>
        /// Starts the app with the user's token stored under accessToken. It then asks Shell for
        /// the route without awaiting the returned task and pumps once before the test looks at the
        /// screen.
        /// </summary>
        private static void StartAndOpen(string email, string route)
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(email)));
            Shell.Current.GoToAsync(route);
            AppHost.Pump();
        }

        /// <summary>
        /// Records each navigation request's route and answers it with null, so no page is opened.
        /// Routes are kept in request order, and disposing the result unregisters the handler.
        /// </summary>
        private static IDisposable CatchNavigation(List<string> routes)
        {
            return Interactions.Navigate.RegisterHandler(i =>
            {
                routes.Add(i.Input);
                i.SetOutput(null);
            });
        }

        /// <summary>
        /// A course of its own for a test that changes the structure, with a section per title
        /// and a lesson per title in each.
        /// </summary>
        private int NewCourse(string[] sections, string[] lessons)
        {
            lock (AppHost.ServerState.Sync)
            {
                var state = AppHost.ServerState;
                var teacher = state.Users.Single(u => u.Email == Teacher);
                // Six hex characters of a new Guid are appended, so courses built by different
                // tests get different titles.
                var course = new CourseRecord { Id = ServerState.NextId(state.Courses, c => c.Id), Title = "Structure " + Guid.NewGuid().ToString("N").Substring(0, 6), TeacherId = teacher.Id };
                state.Courses.Add(course);
                courses.Add(course.Id);
                state.Members.Add(new MemberRecord { CourseId = course.Id, UserId = teacher.Id, Role = 1 });
                for (var i = 0; i < sections.Length; i++)
                {
                    // Each record is added right after its NextId call, so the next call sees it
                    // among the existing records. Sort follows the array index, starting at 0.
                    var section = new SectionRecord { Id = ServerState.NextId(state.Sections, s => s.Id), CourseId = course.Id, Title = sections[i], Sort = i };
                    state.Sections.Add(section);
                    for (var j = 0; j < lessons.Length; j++)
                    {
                        // Lesson titles carry the section's 1-based number. Sections {"One","Two"}
                        // with lessons {"A","B"} give A 1 and B 1 in One and A 2 and B 2 in Two,
                        // each section's lessons sorted 0 and 1 in that order.
                        state.Lessons.Add(new LessonRecord { Id = ServerState.NextId(state.Lessons, l => l.Id), CourseId = course.Id, SectionId = section.Id, Title = $"{lessons[j]} {i + 1}", Sort = j });
                    }
                }
                return course.Id;
            }
        }

        private static List<string> SectionTitles(int courseId)
        {
            lock (AppHost.ServerState.Sync)
            {
                // Titles come straight from the server state in Sort order, not from the screen,
                // so the assertions see what was saved.
                return AppHost.ServerState.Sections.Where(s => s.CourseId == courseId).OrderBy(s => s.Sort).Select(s => s.Title).ToList();
            }
        }

        private static List<string> LessonTitles(int courseId, string section)
        {
            lock (AppHost.ServerState.Sync)
            {
                var state = AppHost.ServerState;
                // Single throws unless exactly one section of the course has this title, so tests
                // give their sections distinct names.
                var id = state.Sections.Single(s => s.CourseId == courseId && s.Title == section).Id;
                return state.Lessons.Where(l => l.SectionId == id).OrderBy(l => l.Sort).Select(l => l.Title).ToList();
            }
        }

        /// <summary>
        /// A finger's drag of the lesson row onto another: the row's controls are shown (the drag
        /// starts only then), and the lesson is dragged by its title onto the target.
        /// </summary>
        private static void DragLesson(string lesson, string target)
        {
            Screen.Tap(lesson);
            AppHost.Pump();
            // Checking CanDrag here makes a drag that could not start fail at this point, rather
            // than at the later order check.
            Assert.True(Row(lesson).GestureRecognizers.OfType<DragGestureRecognizer>().Single().CanDrag);
            Screen.Drag(lesson, target);
            AppHost.Pump();
        }

        private static View Row(string lesson)
        {
            Element element = Screen.Find(lesson);
            // Climbs from the element showing the title to the nearest ancestor View that has a
            // DragGestureRecognizer, which is the draggable row.
            while (!((element as View)?.GestureRecognizers.OfType<DragGestureRecognizer>().Any() ?? false))
            {
                element = element.Parent;
            }
            return (View)element;
        }

        [Fact]
        public void ContentsShowSectionsAndLessonsAndExpand()
        {
            // Course 3 as a student: Lines and Hatching are listed, Objects starts closed with its
            // lesson A cup hidden, and the teacher's #control menu is absent. Tapping Objects
            // opens it and a second tap closes it again.
            StartAndOpen(Student, "CourseDetailsPage?course_id=3");

            Assert.IsType<CourseDetailsPage>(Host.CurrentPage);
            Assert.True(Screen.Contains("Free sketching"), Screen.Print());
            Assert.True(Screen.Contains("Anna Teacher"));
            Assert.True(Screen.Contains("Lines"));
            Assert.True(Screen.Contains("Hatching"));
            Assert.True(Screen.Contains("Objects"));
            Assert.False(Screen.Contains("A cup"));
            Assert.False(Screen.Contains("#control"));

            Screen.Tap("Objects");
            AppHost.Pump();
            Assert.True(Screen.Contains("A cup"), Screen.Print());

            Screen.Tap("Objects");
            AppHost.Pump();
            Assert.False(Screen.Contains("A cup"));
        }

        [Fact]
        public void LessonsOfNoSectionComeFirstAndTheFirstSectionIsOpen()
        {
            StartAndOpen(Teacher, "CourseDetailsPage?course_id=1");

            // In course 1, Welcome and Pencils and paper are both visible as soon as the page
            // opens, while Circles is not shown.
            Assert.True(Screen.Contains("Welcome"), Screen.Print());
            Assert.True(Screen.Contains("Pencils and paper"));
            Assert.False(Screen.Contains("Circles"));
        }

        [Fact]
        public void NavigationIsKeptForTheLessonStrip()
        {
            StartAndOpen(Student, "CourseDetailsPage?course_id=3");

            // App.CourseNavigation keeps the course and its sections in order, with each lesson's
            // Completed and Available flags. Here the first lesson of Warm-up is done and open,
            // while the first lesson of Objects is closed.
            Assert.Equal("Free sketching", App.CourseNavigation.Course.Title);
            Assert.Equal(new[] { "Warm-up", "Objects" }, App.CourseNavigation.Sections.Select(s => s.Title));
            var lines = App.CourseNavigation.Sections[0].Lessons[0];
            Assert.True(lines.Completed);
            Assert.True(lines.Available);
            Assert.False(App.CourseNavigation.Sections[1].Lessons[0].Available);
        }

        [Fact]
        public void TappingALessonOpensItAndAnUnpaidLessonStaysClosed()
        {
            StartAndOpen(Student, "CourseDetailsPage?course_id=3");
            var routes = new List<string>();
            using (CatchNavigation(routes))
            {
                // Only the tap on Hatching may request a route. Opening Objects and tapping its
                // lesson A cup must request none, so the list holds exactly one route.
                Screen.Tap("Hatching");
                AppHost.Pump();
                Screen.Tap("Objects");
                AppHost.Pump();
                Screen.Tap("A cup");
                AppHost.Pump();
            }

            Assert.Equal(new[] { "LessonPage?course_id=3&lesson_id=9" }, routes);
        }

        [Fact]
        public void UnpaidCourseKeepsItsLessonsClosed()
        {
            StartAndOpen(Student, "CourseDetailsPage?course_id=2");

            Assert.True(Screen.Contains("Choosing paints"), Screen.Print());
            // Course 2 still lists its lessons, but every lesson in the navigation is unavailable.
            Assert.All(App.CourseNavigation.Sections.SelectMany(s => s.Lessons), l => Assert.False(l.Available));
        }

        [Fact]
        public void AuthorOpensTheAuthorsCourses()
        {
            StartAndOpen(Student, "CourseDetailsPage?course_id=3");
            var routes = new List<string>();
            using (CatchNavigation(routes))
            {
                Screen.Tap("#author");
                AppHost.Pump();
            }

            // The author's route carries the name URL-encoded, with the space as %20, and an empty
            // teacher_photo.
            Assert.Equal(new[] { "TeacherCoursesPage?teacher_id=1&teacher_name=Anna%20Teacher&teacher_photo=" }, routes);
        }

        [Fact]
        public void CourseNotJoinedShowsTheServersError()
        {
            StartAndOpen(Student, "CourseDetailsPage?course_id=4");

            // The student is not a member of course 4, so the page shows the server's refusal text
            // instead of the contents.
            Assert.True(Screen.Contains("Нет доступа к курсу"), Screen.Print());
        }

        [Fact]
        public void TeacherMenuOpensTheStructure()
        {
            StartAndOpen(Teacher, "CourseDetailsPage?course_id=1");

            Screen.Tap("#control");
            AppHost.Pump();
            // The #control menu is a dialog answered by the translated option text. The structure
            // option replaces the page with EditCoursePage, showing the course's sections and
            // lessons.
            Host.Dialog.Answer("CourseDetails_Structure".TryTranslate());
            AppHost.Pump();

            Assert.IsType<EditCoursePage>(Host.CurrentPage);
            Assert.True(Screen.Contains("Materials"), Screen.Print());
            Assert.True(Screen.Contains("Pencils and paper"));
        }

        [Fact]
        public void TeacherMenuOffersPeopleMailingsAndFinances()
        {
            StartAndOpen(Teacher, "CourseDetailsPage?course_id=1");
            var routes = new List<string>();
            using (CatchNavigation(routes))
            {
                // The menu is tapped open again before each answer, and the three caught routes
                // are compared in the order the options were chosen.
                foreach (var option in new[] { "CourseDetails_People", "CourseDetails_Mailings", "CourseDetails_Finances" })
                {
                    Screen.Tap("#control");
                    AppHost.Pump();
                    Host.Dialog.Answer(option.TryTranslate());
                    AppHost.Pump();
                }
            }

            Assert.Equal(new[] { "CoursesPage?course_id=1&role=1", "MailingPage?course_id=1", "FinancialInfoPageForPhone?course_id=1" }, routes);
        }

        [Fact]
        public void AddingASectionCreatesItOnTheServer()
        {
            var course = NewCourse(new[] { "First" }, new[] { "Lesson" });
            StartAndOpen(Teacher, $"EditCoursePage?course_id={course}");

            // The section is named in a popup. The new section is saved after First in Sort order
            // and also appears on screen.
            Screen.Tap("#addsection");
            AppHost.Pump();
            Screen.Type("#name", "Second");
            Screen.Tap("#save");
            AppHost.Pump();

            Assert.Equal(new[] { "First", "Second" }, SectionTitles(course));
            Assert.True(Screen.Contains("Second"), Screen.Print());
        }

        [Fact]
        public void EmptySectionNameShowsTheServersError()
        {
            var course = NewCourse(new[] { "First" }, new string[0]);
            StartAndOpen(Teacher, $"EditCoursePage?course_id={course}");

            Screen.Tap("#addsection");
            AppHost.Pump();
            // Saving with no name typed leaves the sections unchanged, and the page shows the
            // server's validation message instead.
            Screen.Tap("#save");
            AppHost.Pump();

            Assert.Equal(new[] { "First" }, SectionTitles(course));
            Assert.True(Screen.Contains("Название не может быть пустым"), Screen.Print());
        }

        [Fact]
        public void CancellingTheNameChangesNothing()
        {
            var course = NewCourse(new[] { "First" }, new string[0]);
            StartAndOpen(Teacher, $"EditCoursePage?course_id={course}");

            Screen.Tap("#addsection");
            AppHost.Pump();
            Screen.Type("#name", "Second");
            // Cancelling after typing a name saves nothing and leaves no popup open, which is why
            // TopPopup must be null.
            Screen.Tap("Common_Cancel2".TryTranslate());
            AppHost.Pump();

            Assert.Equal(new[] { "First" }, SectionTitles(course));
            Assert.Null(Host.TopPopup);
        }

        [Fact]
        public void RenamingAndDeletingASection()
        {
            // Two sections with one lesson each: Lesson 1 in Old name and Lesson 2 in Other.
            // Deleting Other must also take Lesson 2 off the screen.
            var course = NewCourse(new[] { "Old name", "Other" }, new[] { "Lesson" });
            StartAndOpen(Teacher, $"EditCoursePage?course_id={course}");

            // The title lets the tap through to the section row under it.
            Screen.Tap("Old name");
            AppHost.Pump();
            Screen.Tap("edit_icon");
            AppHost.Pump();
            Screen.Type("#name", "New name");
            Screen.Tap("#save");
            AppHost.Pump();
            Assert.Equal(new[] { "New name", "Other" }, SectionTitles(course));

            Screen.Tap("Other");
            AppHost.Pump();
            Screen.Tap("trash_icon");
            AppHost.Pump();
            Screen.Tap("CourseStructure_Delete".TryTranslate());
            AppHost.Pump();
            Assert.Equal(new[] { "New name" }, SectionTitles(course));
            Assert.False(Screen.Contains("Lesson 2"));
        }

        [Fact]
        public void AddingRenamingAndDeletingALesson()
        {
            var course = NewCourse(new[] { "Section" }, new[] { "Lesson" });
            StartAndOpen(Teacher, $"EditCoursePage?course_id={course}");

            // The title lets the tap through to the section row under it.
            Screen.Tap("Section");
            AppHost.Pump();
            // The added lesson lands after the existing Lesson 1. Renaming keeps its place, and
            // deleting Lesson 1 then leaves only Renamed.
            Screen.Tap("add_large_icon");
            AppHost.Pump();
            Screen.Type("#name", "Added");
            Screen.Tap("#save");
            AppHost.Pump();
            Assert.Equal(new[] { "Lesson 1", "Added" }, LessonTitles(course, "Section"));

            Screen.Tap("Added");
            AppHost.Pump();
            Screen.Tap("edit_icon");
            AppHost.Pump();
            Screen.Type("#name", "Renamed");
            Screen.Tap("#save");
            AppHost.Pump();
            Assert.Equal(new[] { "Lesson 1", "Renamed" }, LessonTitles(course, "Section"));

            Screen.Tap("Lesson 1");
            AppHost.Pump();
            Screen.Tap("trash_icon");
            AppHost.Pump();
            Screen.Tap("CourseStructure_Delete".TryTranslate());
            AppHost.Pump();
            Assert.Equal(new[] { "Renamed" }, LessonTitles(course, "Section"));
        }

        [Fact]
        public void ReorderingALessonSendsTheNewSort()
        {
            // A, B and C give A 1, B 1 and C 1 with Sort 0, 1 and 2. Dragging A 1 onto C 1 gives B
            // 1, C 1, A 1, and dragging C 1 onto B 1 gives C 1, B 1, A 1. In both drags the
            // dragged lesson ends at the target's former index.
            var course = NewCourse(new[] { "Section" }, new[] { "A", "B", "C" });
            StartAndOpen(Teacher, $"EditCoursePage?course_id={course}");

            DragLesson("A 1", "C 1");
            Assert.Equal(new[] { "B 1", "C 1", "A 1" }, LessonTitles(course, "Section"));

            DragLesson("C 1", "B 1");
            Assert.Equal(new[] { "C 1", "B 1", "A 1" }, LessonTitles(course, "Section"));
        }

        [Fact]
        public void MovingALessonToAnotherSection()
        {
            // Sections One and Two hold A 1, B 1 and A 2, B 2. Dropping A 1 onto B 2 takes it out
            // of One and inserts it at B 2's index in Two, giving A 2, A 1, B 2.
            var course = NewCourse(new[] { "One", "Two" }, new[] { "A", "B" });
            StartAndOpen(Teacher, $"EditCoursePage?course_id={course}");

            DragLesson("A 1", "B 2");

            Assert.Equal(new[] { "B 1" }, LessonTitles(course, "One"));
            Assert.Equal(new[] { "A 2", "A 1", "B 2" }, LessonTitles(course, "Two"));
        }

        [Fact]
        public void OpeningALessonOfTheStructureOpensItsEditor()
        {
            var course = NewCourse(new[] { "Section" }, new[] { "Lesson" });
            StartAndOpen(Teacher, $"EditCoursePage?course_id={course}");
            var routes = new List<string>();
            using (CatchNavigation(routes))
            {
                // The first tap only shows the row's controls, so the single caught route comes
                // from the second tap. The lesson id is assigned by NextId, so only the start of
                // the route is compared.
                Screen.Tap("Lesson 1");
                AppHost.Pump();
                // With the controls shown, the open area lies over the title.
                Screen.Tap("BoxView");
                AppHost.Pump();
            }

            Assert.Single(routes);
            Assert.StartsWith($"EditLessonPage?course_id={course}&lesson_id=", routes[0]);
        }

        [Fact]
        public void StudentCannotChangeTheStructure()
        {
            // The student reaches the editor for course 3, but the save is refused: no section is
            // created and the server's message appears.
            StartAndOpen(Student, "EditCoursePage?course_id=3");

            Screen.Tap("#addsection");
            AppHost.Pump();
            Screen.Type("#name", "Mine");
            Screen.Tap("#save");
            AppHost.Pump();

            Assert.DoesNotContain("Mine", SectionTitles(3));
            Assert.True(Screen.Contains("Изменять курс может только его преподаватель"), Screen.Print());
        }
    }
}
