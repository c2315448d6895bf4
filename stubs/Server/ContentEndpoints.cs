// Stand-in for the app's REST server: the /content/ methods of a course's structure (the
// navigation of sections and lessons, and adding, renaming, deleting and sorting them).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace Server
{
    public static class ContentEndpoints
    {
        public static void Map(WebApplication app)
        {
            Api.Post(app, "/content/navigation", true, Navigation);
            Api.Post(app, "/content/createcategory", true, CreateSection);
            Api.Post(app, "/content/editcategory", true, EditSection);
            Api.Post(app, "/content/deletecategory", true, DeleteSection);
            Api.Post(app, "/content/sortcategory", true, SortSection);
            Api.Post(app, "/content/createpage", true, CreateLesson);
            Api.Post(app, "/content/editpage", true, EditLesson);
            Api.Post(app, "/content/deletepage", true, DeleteLesson);
            Api.Post(app, "/content/sortpage", true, SortLesson);
        }

        /// <summary>
        /// An owner, admin or partner of the course: they edit it.
        /// </summary>
        public static bool IsTeacher(MemberRecord member)
        {
            return member != null && member.Role >= 1 && member.Role <= 3;
        }

        /// <summary>
        /// Whether the user may open the lesson: a teacher always; a student when the course is
        /// free or paid up and the lesson is free or bought.
        /// </summary>
        public static bool IsAvailable(ServerState state, CourseRecord course, MemberRecord member, LessonRecord lesson)
        {
            if (IsTeacher(member))
            {
                return true;
            }
            var coursePaid = course.FullPrice == 0 || member.PaidUntil > DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return coursePaid && (lesson.Price == 0 || lesson.PaidBy.Contains(member.UserId));
        }

        private static int Int(Call call, string name, string error)
        {
            int value;
            if (!int.TryParse((call.Param(name) ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                throw new ApiException(error);
            }
            return value;
        }

        private static string Title(Call call)
        {
            var title = (call.Param("title") ?? "").Trim();
            if (title.Length == 0)
            {
                throw new ApiException(Messages.EmptyTitle);
            }
            return title;
        }

        /// <summary>
        /// The course, when the user teaches it.
        /// </summary>
        private static CourseRecord TaughtCourse(Call call, int courseId)
        {
            var course = CoursesEndpoints.FindCourse(call.State, courseId.ToString(CultureInfo.InvariantCulture));
            if (!IsTeacher(CoursesEndpoints.MemberOf(call.State, course.Id, call.User.Id)))
            {
                throw new ApiException(Messages.NotCourseTeacher);
            }
            return course;
        }

        private static SectionRecord TaughtSection(Call call, string name)
        {
            var id = Int(call, name, Messages.SectionNotFound);
            var section = call.State.Sections.FirstOrDefault(s => s.Id == id) ?? throw new ApiException(Messages.SectionNotFound);
            TaughtCourse(call, section.CourseId);
            return section;
        }

        private static LessonRecord TaughtLesson(Call call)
        {
            var id = Int(call, "id", Messages.LessonNotFound);
            var lesson = call.State.Lessons.FirstOrDefault(l => l.Id == id) ?? throw new ApiException(Messages.LessonNotFound);
            TaughtCourse(call, lesson.CourseId);
            return lesson;
        }

        /// <summary>
        /// A section id of the course, or 0 for no section.
        /// </summary>
        private static int SectionOfCourse(Call call, int courseId)
        {
            var sectionId = Int(call, "category_id", Messages.SectionNotFound);
            if (sectionId != 0 && !call.State.Sections.Any(s => s.Id == sectionId && s.CourseId == courseId))
            {
                throw new ApiException(Messages.SectionNotFound);
            }
            return sectionId;
        }

        private static List<SectionRecord> SectionsOf(ServerState state, int courseId)
        {
            return state.Sections.Where(s => s.CourseId == courseId).OrderBy(s => s.Sort).ThenBy(s => s.Id).ToList();
        }

        private static List<LessonRecord> LessonsOf(ServerState state, int courseId, int sectionId)
        {
            return state.Lessons.Where(l => l.CourseId == courseId && l.SectionId == sectionId).OrderBy(l => l.Sort).ThenBy(l => l.Id).ToList();
        }

        /// <summary>
        /// Puts item at place sort (clamped) among the others and numbers them all again.
        /// </summary>
        private static void Place<T>(List<T> others, T item, int sort, Action<T, int> setSort)
        {
            others.Remove(item);
            others.Insert(Math.Max(0, Math.Min(sort, others.Count)), item);
            for (var i = 0; i < others.Count; i++)
            {
                setSort(others[i], i);
            }
        }

        /// <summary>
        /// The course (as /courses/view gives it) and its sections with their lessons, as the
        /// user sees them; the lessons of no section come first, in a section with id 0.
        /// </summary>
        private static object Navigation(Call call)
        {
            var course = CoursesEndpoints.FindCourse(call.State, call.Param("id"));
            var member = CoursesEndpoints.MemberOf(call.State, course.Id, call.User.Id);
            if (member == null || member.Role < 1 || member.Role > 4)
            {
                throw new ApiException(Messages.NoCourseAccess);
            }

            var userId = call.User.Id;
            Func<int, string, object> section = (id, title) => new
            {
                id = id,
                title = title,
                lessons = LessonsOf(call.State, course.Id, id).Select(l => new
                {
                    id = l.Id,
                    categoryId = l.SectionId,
                    title = l.Title,
                    points = l.Points,
                    stop = l.Stop,
                    price = l.Price,
                    viewed = l.ViewedBy.Contains(userId),
                    completed = l.CompletedBy.Contains(userId),
                    available = IsAvailable(call.State, course, member, l)
                }).ToList()
            };

            var sections = new List<object>();
            if (LessonsOf(call.State, course.Id, 0).Count > 0)
            {
                sections.Add(section(0, null));
            }
            sections.AddRange(SectionsOf(call.State, course.Id).Select(s => section(s.Id, s.Title)));
            return new
            {
                course = CoursesEndpoints.CourseJson(call.State, course, call.User),
                sections = sections
            };
        }

        /// <summary>
        /// A new section at the end of the course (id: the course).
        /// </summary>
        private static object CreateSection(Call call)
        {
            var course = TaughtCourse(call, Int(call, "id", Messages.CourseNotFound));
            var title = Title(call);
            var section = new SectionRecord
            {
                Id = ServerState.NextId(call.State.Sections, s => s.Id),
                CourseId = course.Id,
                Title = title,
                Sort = SectionsOf(call.State, course.Id).Count
            };
            call.State.Sections.Add(section);
            return new { id = section.Id };
        }

        private static object EditSection(Call call)
        {
            var section = TaughtSection(call, "id");
            section.Title = Title(call);
            return new { id = section.Id };
        }

        /// <summary>
        /// Deletes the section with its lessons.
        /// </summary>
        private static object DeleteSection(Call call)
        {
            var section = TaughtSection(call, "id");
            call.State.Lessons.RemoveAll(l => l.SectionId == section.Id);
            call.State.Sections.Remove(section);
            var others = SectionsOf(call.State, section.CourseId);
            for (var i = 0; i < others.Count; i++)
            {
                others[i].Sort = i;
            }
            return new { };
        }

        /// <summary>
        /// Moves the section to place sort (from 0) among the course's sections.
        /// </summary>
        private static object SortSection(Call call)
        {
            var section = TaughtSection(call, "id");
            var sort = Int(call, "sort", Messages.SectionNotFound);
            Place(SectionsOf(call.State, section.CourseId), section, sort, (s, i) => s.Sort = i);
            return new { };
        }

        /// <summary>
        /// A new lesson at place sort of its section (category_id; 0: no section).
        /// </summary>
        private static object CreateLesson(Call call)
        {
            var course = TaughtCourse(call, Int(call, "course_id", Messages.CourseNotFound));
            var sectionId = SectionOfCourse(call, course.Id);
            var title = Title(call);
            var lesson = new LessonRecord
            {
                Id = ServerState.NextId(call.State.Lessons, l => l.Id),
                CourseId = course.Id,
                SectionId = sectionId,
                Title = title,
                Points = call.Has("points") ? Int(call, "points", Messages.LessonNotFound) : 0,
                Stop = call.Has("stop") ? Int(call, "stop", Messages.LessonNotFound) : 0,
                Price = call.Has("price") ? Int(call, "price", Messages.LessonNotFound) : 0
            };
            var sort = call.Has("sort") ? Int(call, "sort", Messages.LessonNotFound) : int.MaxValue;
            call.State.Lessons.Add(lesson);
            Place(LessonsOf(call.State, course.Id, sectionId), lesson, sort, (l, i) => l.Sort = i);
            return new { id = lesson.Id };
        }

        /// <summary>
        /// Changes the fields sent: title, view_points, stop, price.
        /// </summary>
        private static object EditLesson(Call call)
        {
            var lesson = TaughtLesson(call);
            var title = call.Has("title") ? Title(call) : lesson.Title;
            var points = call.Has("view_points") ? Int(call, "view_points", Messages.LessonNotFound) : lesson.Points;
            var stop = call.Has("stop") ? Int(call, "stop", Messages.LessonNotFound) : lesson.Stop;
            var price = call.Has("price") ? Int(call, "price", Messages.LessonNotFound) : lesson.Price;
            lesson.Title = title;
            lesson.Points = points;
            lesson.Stop = stop;
            lesson.Price = price;
            return new { id = lesson.Id };
        }

        private static object DeleteLesson(Call call)
        {
            var lesson = TaughtLesson(call);
            call.State.Lessons.Remove(lesson);
            var others = LessonsOf(call.State, lesson.CourseId, lesson.SectionId);
            for (var i = 0; i < others.Count; i++)
            {
                others[i].Sort = i;
            }
            return new { };
        }

        /// <summary>
        /// Moves the lesson to place sort (from 0) of its section, or of section category_id when
        /// sent.
        /// </summary>
        private static object SortLesson(Call call)
        {
            var lesson = TaughtLesson(call);
            var sort = Int(call, "sort", Messages.LessonNotFound);
            var from = lesson.SectionId;
            var to = call.Has("category_id") ? SectionOfCourse(call, lesson.CourseId) : from;
            lesson.SectionId = to;
            Place(LessonsOf(call.State, lesson.CourseId, to), lesson, sort, (l, i) => l.Sort = i);
            var left = LessonsOf(call.State, lesson.CourseId, from);
            for (var i = 0; i < left.Count && from != to; i++)
            {
                left[i].Sort = i;
            }
            return new { };
        }
    }
}
