// Stand-in for the app's REST server: the /notifications/ methods (the user's notifications and
// a course's automated mailings).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace Server
{
    public static class NotificationEndpoints
    {
        public static void Map(WebApplication app)
        {
            Api.Post(app, "/notifications/list", true, List);
            Api.Post(app, "/notifications/delete", true, Delete);
            Api.Post(app, "/notifications/mailinglist", true, MailingList);
            Api.Post(app, "/notifications/editmailing", true, EditMailing);
            Api.Post(app, "/notifications/mailingDelete", true, MailingDelete);
            Api.Post(app, "/notifications/mailingTest", true, MailingTest);
            Api.Post(app, "/notifications/usermailinglist", true, UserMailingList);
        }

        /// <summary>
        /// The user's notifications, newest first, from offset on, at most limit of them.
        /// </summary>
        private static object List(Call call)
        {
            return Page(call, call.State.Notifications.Where(n => n.UserId == call.User.Id));
        }

        /// <summary>
        /// The mailings the user received, as notifications of type "mailing", paged as List.
        /// </summary>
        private static object UserMailingList(Call call)
        {
            return Page(call, call.State.Notifications.Where(n => n.UserId == call.User.Id && n.Type == "mailing"));
        }

        private static object Page(Call call, IEnumerable<NotificationRecord> notifications)
        {
            var limit = Int(call, "limit", Messages.BadPage);
            var offset = Int(call, "offset", Messages.BadPage);
            if (limit <= 0)
            {
                throw new ApiException(Messages.BadPage);
            }
            return notifications
                .OrderByDescending(n => n.Date)
                .ThenByDescending(n => n.Id)
                .Skip(offset)
                .Take(limit)
                .Select(n => new
                {
                    notificationId = n.Id,
                    courseId = n.CourseId,
                    titleNotification = n.Title,
                    textNotification = n.Text,
                    typeNotification = n.Type,
                    dateNotification = n.Date
                })
                .ToList();
        }

        private static object Delete(Call call)
        {
            var id = Int(call, "id", Messages.NotificationNotFound);
            var notification = call.State.Notifications.FirstOrDefault(n => n.Id == id && n.UserId == call.User.Id);
            if (notification == null)
            {
                throw new ApiException(Messages.NotificationNotFound);
            }
            call.State.Notifications.Remove(notification);
            return new { };
        }

        private static object MailingList(Call call)
        {
            var course = ControlledCourse(call, Int(call, "course_id", Messages.CourseNotFound));
            return call.State.Mailings.Where(m => m.CourseId == course.Id).OrderBy(m => m.Id).Select(MailingJson).ToList();
        }

        /// <summary>
        /// With an id: changes that mailing of the course; without one: creates a mailing. Every
        /// field is checked before any is stored.
        /// </summary>
        private static object EditMailing(Call call)
        {
            var course = ControlledCourse(call, Int(call, "course_id", Messages.CourseNotFound));
            MailingRecord mailing = null;
            if (call.Has("id"))
            {
                var id = Int(call, "id", Messages.MailingNotFound);
                mailing = call.State.Mailings.FirstOrDefault(m => m.Id == id && m.CourseId == course.Id);
                if (mailing == null)
                {
                    throw new ApiException(Messages.MailingNotFound);
                }
            }

            var title = (call.Param("title") ?? "").Trim();
            if (title.Length == 0)
            {
                throw new ApiException(Messages.EmptyTitle);
            }
            var trigger = Int(call, "trigger", Messages.BadMailingTrigger);
            var delay = Int(call, "delay", Messages.BadMailingDelay);
            var status = Int(call, "status", Messages.BadMailingStatus);
            if (status != 0 && status != 1)
            {
                throw new ApiException(Messages.BadMailingStatus);
            }

            if (mailing == null)
            {
                mailing = new MailingRecord { Id = ServerState.NextId(call.State.Mailings, m => m.Id), CourseId = course.Id };
                call.State.Mailings.Add(mailing);
            }
            mailing.Title = title;
            mailing.Topic = call.Param("topic") ?? "";
            mailing.Text = call.Param("text") ?? "";
            mailing.Trigger = trigger;
            mailing.Delay = delay;
            mailing.Status = status;
            return MailingJson(mailing);
        }

        private static object MailingDelete(Call call)
        {
            var mailing = ControlledMailing(call);
            call.State.Mailings.Remove(mailing);
            return new { };
        }

        /// <summary>
        /// Sends the mailing to the caller alone, as a "mailing" notification.
        /// </summary>
        private static object MailingTest(Call call)
        {
            var mailing = ControlledMailing(call);
            call.State.Notifications.Add(new NotificationRecord
            {
                Id = ServerState.NextId(call.State.Notifications, n => n.Id),
                UserId = call.User.Id,
                CourseId = mailing.CourseId,
                Type = "mailing",
                Title = mailing.Topic,
                Text = mailing.Text,
                Date = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            });
            return new { };
        }

        private static object MailingJson(MailingRecord mailing)
        {
            return new
            {
                mailingId = mailing.Id,
                mailingTitle = mailing.Title,
                topicMailing = mailing.Topic,
                mailingText = mailing.Text,
                mailingTrigger = mailing.Trigger,
                delay = mailing.Delay,
                status = mailing.Status,
                send = mailing.Send,
                read = mailing.Read
            };
        }

        /// <summary>
        /// The course, when the user is its owner, admin or partner.
        /// </summary>
        private static CourseRecord ControlledCourse(Call call, int courseId)
        {
            var course = call.State.Courses.FirstOrDefault(c => c.Id == courseId);
            if (course == null)
            {
                throw new ApiException(Messages.CourseNotFound);
            }
            var role = CoursesEndpoints.MemberOf(call.State, course.Id, call.User.Id)?.Role ?? 0;
            if (role < 1 || role > 3)
            {
                throw new ApiException(Messages.NoMailingAccess);
            }
            return course;
        }

        private static MailingRecord ControlledMailing(Call call)
        {
            var id = Int(call, "id", Messages.MailingNotFound);
            var mailing = call.State.Mailings.FirstOrDefault(m => m.Id == id);
            if (mailing == null)
            {
                throw new ApiException(Messages.MailingNotFound);
            }
            ControlledCourse(call, mailing.CourseId);
            return mailing;
        }

        /// <summary>
        /// A whole number, not negative, or the error.
        /// </summary>
        private static int Int(Call call, string name, string error)
        {
            int value;
            if (!int.TryParse((call.Param(name) ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) || value < 0)
            {
                throw new ApiException(error);
            }
            return value;
        }
    }
}
