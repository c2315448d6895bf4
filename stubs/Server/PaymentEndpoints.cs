// Stand-in for the app's REST server: paying for courses and lessons, and a course's finances
// (/courses/pay, /courses/subscription, /courses/payments, /courses/payout, /courses/edit with
// card), and the billing's payment page. Billing is not rebuilt: the payment page always answers
// "unpaid"; only a test's own call (MarkCoursePaid) makes something paid.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static class PaymentEndpoints
    {
        public const string CourseIsFree = "Курс бесплатный";
        public const string LessonIsFree = "Урок бесплатный";
        public const string NotMember = "Вы не записаны на этот курс";
        public const string BadPeriod = "Неверный период оплаты";
        public const string BadSum = "Неверная сумма";
        public const string NotEnoughBalance = "Недостаточно средств на балансе курса";
        public const string NoCard = "Укажите карту для вывода средств";
        public const string BadCard = "Номер карты должен состоять из 16 цифр";
        public const string NotFinanceManager = "Финансами курса управляет только его владелец или администратор";
        public const string Unpaid = "Оплата не прошла";

        private const int Owner = 1;
        private const int Admin = 2;

        private static Func<string> baseAddress;

        public static void Map(WebApplication app)
        {
            baseAddress = () => app.BaseAddress();
            Api.Post(app, "/courses/pay", true, Pay);
            Api.Post(app, "/courses/subscription", true, Subscription);
            Api.Post(app, "/courses/payments", true, Payments);
            Api.Post(app, "/courses/payout", true, Payout);
            Api.Post(app, "/courses/edit", true, Edit);
            app.MapGet("/billing/{id}", (HttpContext context, string id) => BillingPage(context, id));
        }

        /// <summary>
        /// A pay link: for a course (course_id, period), a lesson (page_id) or a top-up of a
        /// course's balance (course_id, sum).
        /// </summary>
        private static object Pay(Call call)
        {
            var invoice = new InvoiceRecord
            {
                Id = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant(),
                UserId = call.User.Id
            };

            if (call.Has("page_id"))
            {
                var lesson = call.State.Lessons.FirstOrDefault(l => l.Id.ToString(CultureInfo.InvariantCulture) == (call.Param("page_id") ?? "").Trim());
                if (lesson == null)
                {
                    throw new ApiException(Messages.LessonNotFound);
                }
                if (CoursesEndpoints.MemberOf(call.State, lesson.CourseId, call.User.Id) == null)
                {
                    throw new ApiException(NotMember);
                }
                if (lesson.Price <= 0)
                {
                    throw new ApiException(LessonIsFree);
                }
                invoice.CourseId = lesson.CourseId;
                invoice.LessonId = lesson.Id;
                invoice.Sum = lesson.Price;
            }
            else
            {
                var course = CoursesEndpoints.FindCourse(call.State, call.Param("course_id"));
                var member = CoursesEndpoints.MemberOf(call.State, course.Id, call.User.Id);
                invoice.CourseId = course.Id;
                if (call.Has("sum"))
                {
                    RequireManager(member);
                    invoice.Sum = Sum(call);
                }
                else
                {
                    if (member == null)
                    {
                        throw new ApiException(NotMember);
                    }
                    if (course.FullPrice <= 0)
                    {
                        throw new ApiException(CourseIsFree);
                    }
                    int period;
                    if (!int.TryParse(call.Param("period"), NumberStyles.Integer, CultureInfo.InvariantCulture, out period) || period < 0)
                    {
                        throw new ApiException(BadPeriod);
                    }
                    invoice.Period = period;
                    invoice.Sum = course.FullPrice;
                }
            }

            call.State.Invoices.Add(invoice);
            return new { link = $"{baseAddress()}/billing/{invoice.Id}" };
        }

        /// <summary>
        /// The billing's payment page of a pay link: it never takes a payment, so it always
        /// answers that the payment did not go through.
        /// </summary>
        private static IResult BillingPage(HttpContext context, string id)
        {
            var state = (ServerState)context.RequestServices.GetService(typeof(ServerState));
            InvoiceRecord invoice;
            lock (state.Sync)
            {
                invoice = state.Invoices.FirstOrDefault(i => i.Id == id);
            }
            if (invoice == null)
            {
                return Results.NotFound();
            }
            var html = $"<html><body><h1>{WebUtility.HtmlEncode(Unpaid)}</h1><p>{invoice.Sum.ToString(CultureInfo.InvariantCulture)}</p></body></html>";
            return Results.Content(html, "text/html; charset=utf-8");
        }

        /// <summary>
        /// Switches the member's auto-renewal on ("1") or off ("0").
        /// </summary>
        private static object Subscription(Call call)
        {
            var course = CoursesEndpoints.FindCourse(call.State, call.Param("course_id"));
            var member = CoursesEndpoints.MemberOf(call.State, course.Id, call.User.Id);
            if (member == null)
            {
                throw new ApiException(NotMember);
            }
            var on = call.Param("on");
            if (on != "1" && on != "0")
            {
                throw new ApiException(Messages.BadPage);
            }
            member.SubscriptionState = on == "1" ? 1 : 0;
            return CoursesEndpoints.CourseJson(call.State, course, call.User);
        }

        /// <summary>
        /// The course's balance, payout card and payment history (newest first), optionally
        /// between date_from and date_to (unix seconds).
        /// </summary>
        private static object Payments(Call call)
        {
            var course = CoursesEndpoints.FindCourse(call.State, call.Param("course_id"));
            RequireManager(CoursesEndpoints.MemberOf(call.State, course.Id, call.User.Id));
            long from = 0, to = long.MaxValue;
            if (call.Has("date_from"))
            {
                long.TryParse(call.Param("date_from"), NumberStyles.Integer, CultureInfo.InvariantCulture, out from);
            }
            if (call.Has("date_to") && !long.TryParse(call.Param("date_to"), NumberStyles.Integer, CultureInfo.InvariantCulture, out to))
            {
                to = long.MaxValue;
            }
            return new
            {
                balance = course.Balance,
                card = course.Card,
                payments = call.State.Payments
                    .Where(p => p.CourseId == course.Id && p.Date >= from && p.Date <= to)
                    .OrderByDescending(p => p.Date)
                    .ThenByDescending(p => p.Id)
                    .Select(p => new { name = p.Name, typeOfPayment = p.Type, price = p.Price, date = p.Date })
                    .ToList()
            };
        }

        /// <summary>
        /// A request to withdraw sum from the course's balance to its payout card.
        /// </summary>
        private static object Payout(Call call)
        {
            var course = CoursesEndpoints.FindCourse(call.State, call.Param("course_id"));
            RequireManager(CoursesEndpoints.MemberOf(call.State, course.Id, call.User.Id));
            var sum = Sum(call);
            if (string.IsNullOrEmpty(course.Card))
            {
                throw new ApiException(NoCard);
            }
            var amount = (int)Math.Round(sum);
            if (amount > course.Balance)
            {
                throw new ApiException(NotEnoughBalance);
            }
            course.Balance -= amount;
            AddPayment(call.State, course.Id, call.User.Name, 5, -amount);
            return CoursesEndpoints.CourseJson(call.State, course, call.User);
        }

        /// <summary>
        /// /courses/edit with id and card: sets the course's payout card.
        /// </summary>
        private static object Edit(Call call)
        {
            var course = CoursesEndpoints.FindCourse(call.State, call.Param("id"));
            RequireManager(CoursesEndpoints.MemberOf(call.State, course.Id, call.User.Id));
            if (!call.Has("card"))
            {
                throw new ApiException(Messages.UnknownMethod);
            }
            var card = (call.Param("card") ?? "").Trim();
            if (card.Length != 16 || !card.All(char.IsDigit))
            {
                throw new ApiException(BadCard);
            }
            course.Card = card;
            return CoursesEndpoints.CourseJson(call.State, course, call.User);
        }

        /// <summary>
        /// Test only (billing is not rebuilt): marks the user's course paid for a month, as a
        /// completed payment would, and books it in the course's history and balance. Takes Sync.
        /// </summary>
        public static void MarkCoursePaid(ServerState state, int courseId, int userId)
        {
            lock (state.Sync)
            {
                var course = state.Courses.First(c => c.Id == courseId);
                var member = state.Members.First(m => m.CourseId == courseId && m.UserId == userId);
                member.PaidUntil = DateTimeOffset.UtcNow.AddMonths(1).ToUnixTimeSeconds();
                course.Balance += course.FullPrice;
                AddPayment(state, courseId, state.Users.First(u => u.Id == userId).Name, 0, course.FullPrice);
            }
        }

        private static void AddPayment(ServerState state, int courseId, string name, int type, int price)
        {
            state.Payments.Add(new PaymentRecord
            {
                Id = ServerState.NextId(state.Payments, p => p.Id),
                CourseId = courseId,
                Name = name,
                Type = type,
                Price = price,
                Date = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            });
        }

        private static void RequireManager(MemberRecord member)
        {
            if (member == null || (member.Role != Owner && member.Role != Admin))
            {
                throw new ApiException(NotFinanceManager);
            }
        }

        private static double Sum(Call call)
        {
            double sum;
            if (!double.TryParse((call.Param("sum") ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out sum) || sum <= 0)
            {
                throw new ApiException(BadSum);
            }
            return sum;
        }
    }
}
