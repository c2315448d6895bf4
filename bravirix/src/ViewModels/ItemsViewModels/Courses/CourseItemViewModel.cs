/*
 * Builds the display model for one course from a Course record. It copies the record's fields into
 * reactive properties and derives role flags, worded lesson and test counts, payment status and an
 * optional paid-until date. When statistics are present, it also builds a line chart of points and
 * a donut chart of the user's share. All of this runs once in the constructor. The language is
 * read from the user manager before the counts are worded, and the chart colours are read from
 * Application.Current resources, so that application must already exist with those colour keys.
 */
using Xamarin.Forms;
using bravirix.Common.Enums;
using bravirix.Common.Helpers;
using bravirix.Common.Managers;
using bravirix.Models.RestResponse;
using bravirix.Models.RestResponse.Courses;
using Microcharts;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SkiaSharp;
using Splat;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Subjects;

namespace bravirix.ViewModels.ItemsViewModels.Courses
{
    /// <summary>
    /// Properties are filled once by the constructor; nothing in this class refreshes them from the
    /// model later.
    /// </summary>
    public class CourseItemViewModel : ReactiveObject
    {
        #region Properties

        [Reactive] public int CourseId { get; set; }

        [Reactive] public bool IsOwner { get; set; }

        [Reactive] public bool IsAdmin { get; set; }

        [Reactive] public bool IsPartner { get; set; }

        [Reactive] public bool IsStudent { get; set; }

        [Reactive] public bool IsRequest { get; set; }

        [Reactive] public string Image { get; set; }

        [Reactive] public string Title { get; set; }

        [Reactive] public int UnseenMessages { get; set; }

        [Reactive] public string NumberOfLessons { get; set; }

        [Reactive] public string NumberOfTests { get; set; }

        [Reactive] public int LastLesson { get; set; }

        [Reactive] public bool IsEmptyCourse { get; set; }

        [Reactive] public string Description { get; set; }

        [Reactive] public int Role { get; set; }

        [Reactive] public int Balance { get; set; }

        [Reactive] public int TeacherId { get; set; }

        [Reactive] public string TeacherName { get; set; }

        [Reactive] public string TeacherPhoto { get; set; }

        [Reactive] public string TeacherDescription { get; set; }

        [Reactive] public string Password { get; set; }

        [Reactive] public int Access { get; set; }

        [Reactive] public string Design { get; set; }

        [Reactive] public int Points { get; set; }

        [Reactive] public int UserPoints { get; set; }

        /// <summary>
        /// Whole percent from 0 to 100. It is computed only inside the statistics branch, so it
        /// stays 0 when no chart data is present.
        /// </summary>
        [Reactive] public int UserPointsPercent { get; set; }

        [Reactive] public LineChart StatisticsLineChart { get; set; }

        [Reactive] public DonutChart StatisticsRoundChart { get; set; }

        [Reactive] public int FullPrice { get; set; }

        [Reactive] public int Period { get; set; }

        [Reactive] public long PaidUntil { get; set; }

        /// <summary>
        /// Stays null unless PaidUntil is positive.
        /// </summary>
        [Reactive] public string PaidUntilFormat { get; set; }

        [Reactive] public bool SubscriptionState { get; set; }

        [Reactive] public bool Paid { get; set; }

        [Reactive] public bool GroupHeader { get; set; }

        [Reactive] public bool IsConfirmed { get; set; }

        #endregion

        /// <summary>
        /// Resolved from the Splat locator when the instance is created; used here only to read the
        /// user's language.
        /// </summary>
        private readonly UserManager userManager = Locator.Current.GetService<UserManager>();
        /// <summary>
        /// Never null after the constructor, because a null argument is replaced with a new empty
        /// Course.
        /// </summary>
        private Course _model;

        /// <summary>
        /// Stays null when the observable emits nothing during subscription, and null selects the
        /// English wording.
        /// </summary>
        public string Language;

        public CourseItemViewModel(Course model)
        {
            // The subscription is disposed as soon as Subscribe returns, so Language is set only
            // if the observable delivers a value synchronously while subscribing.
            userManager.UserObservable.Subscribe(x =>
            {
                Language = x.Language;
            }).Dispose();
            if (model == null)
            {
                _model = new Course();
            }
            else
            {
                _model = model;
            }

            Title = _model.Title;
            Image = _model.Image;
            CourseId = _model.Id;
            // Each flag compares the same role number with one enum value, so at most one is true;
            // a role matching none leaves all five false.
            IsOwner = _model.Role == (int)UserInCourseRole.Owner;
            IsAdmin = _model.Role == (int)UserInCourseRole.Admin;
            IsPartner = _model.Role == (int)UserInCourseRole.Partner;
            IsStudent = _model.Role == (int)UserInCourseRole.Student;
            IsRequest = _model.Role == (int)UserInCourseRole.Request;

            // Russian picks one of three word forms from the count's last digit and last two
            // digits. Any other language, including null, uses the English rule below.
            if (Language == "ru")
            {
                // Last digit 1 takes the singular form unless the last two digits are 10 to 20, so
                // 21 gets the singular and 11 the many form. Last digits 2 to 4 likewise take the
                // few form, so 22 gets the few form and 12 the many form.
                if (_model.NotTestLessons % 10 == 1)
                {
                    if(_model.NotTestLessons % 100 >= 10 && _model.NotTestLessons % 100 <= 20)
                    {
                        NumberOfLessons = $"{_model.NotTestLessons} УРОКОВ";
                    }
                    else
                    {
                        NumberOfLessons = $"{_model.NotTestLessons} УРОК";
                    }
                }
                else if(_model.NotTestLessons % 10 >= 2 && _model.NotTestLessons % 10 <= 4)
                {
                    if(_model.NotTestLessons % 100 >= 10 && _model.NotTestLessons % 100 <= 20)
                    {
                        NumberOfLessons = $"{_model.NotTestLessons} УРОКОВ";
                    }
                    else
                    {
                        NumberOfLessons = $"{_model.NotTestLessons} УРОКА";
                    }
                }
                else
                {
                    // Every other last digit lands here, including 0 and 5 to 9, so 5, 10 and 100
                    // all get the many form.
                    NumberOfLessons = $"{_model.NotTestLessons} УРОКОВ";
                }

                // Tests follow the same three-way rule as lessons.
                if (_model.TestLessons % 10 == 1)
                {
                    if(_model.TestLessons % 100 >= 10 && _model.TestLessons % 100 <= 20)
                    {
                        NumberOfTests = $"{_model.TestLessons} ТЕСТОВ";
                    }
                    else
                    {
                        NumberOfTests = $"{_model.TestLessons} ТЕСТ";
                    }
                }
                else if(_model.TestLessons % 10 >= 2 && _model.TestLessons % 10 <= 4)
                {
                    if(_model.TestLessons % 100 >= 10 && _model.TestLessons % 100 <= 20)
                    {
                        NumberOfTests = $"{_model.TestLessons} ТЕСТОВ";
                    }
                    else
                    {
                        NumberOfTests = $"{_model.TestLessons} ТЕСТА";
                    }    
                }
                else
                {
                    NumberOfTests = $"{_model.TestLessons} ТЕСТОВ";
                }
            }
            else
            {
                // English uses the singular only for exactly 1, so 0 gets the plural.
                if(_model.NotTestLessons == 1)
                {
                    NumberOfLessons = $"{_model.NotTestLessons} LESSON";
                }
                else
                {
                    NumberOfLessons = $"{_model.NotTestLessons} LESSONS";
                }

                if(_model.TestLessons == 1)
                {
                    NumberOfTests = $"{_model.TestLessons} TEST";
                }
                else
                {
                    NumberOfTests = $"{_model.TestLessons} TESTS";
                }
            }
            LastLesson = _model.LastLesson;
            // True when the lesson and test counts add up to zero or less.
            IsEmptyCourse = _model.NotTestLessons + _model.TestLessons > 0 ? false : true;
            Description = _model.Description;
            Role = _model.Role;
            TeacherId = _model.TeacherId;
            TeacherName = _model.TeacherName;
            TeacherPhoto = _model.TeacherPhoto;
            TeacherDescription = _model.TeacherDescription;
            Password = _model.Password;
            Access = _model.Access;
            UnseenMessages = _model.UnseenMessages;
            Design = _model.DisignOfCourse;
            Points = _model.Points;
            UserPoints = _model.UserPoints;
            FullPrice = _model.FullPrice;
            PaidUntil = _model.PaidUntil;
            Balance = _model.Balance;
            Period = _model.FrequencyOfPayment;
            // Only the Allowed admission value counts as confirmed.
            IsConfirmed = _model.IsConfirmed == (int)AdmissionModel.Allowed;
            
            if (_model.PaidUntil > 0)
            {
                // PaidUntil is a Unix timestamp in seconds, shown in local time as day.month.year.
                PaidUntilFormat = _model.PaidUntil.UnixTimestampToDateTime().ToLocalTime().ToString("dd.MM.yyyy");
            }
            // Current moment in Unix seconds, compared with PaidUntil below.
            long unixTimestamp = ((DateTimeOffset)DateTime.Now).ToUnixTimeSeconds();
            // Paid is false only when three things hold: the role number is above Partner's,
            // FullPrice is positive and PaidUntil is before now. A PaidUntil of 0 counts as past,
            // so with FullPrice 500 and PaidUntil 0 such a role gets false.
            Paid = Role > (int)UserInCourseRole.Partner && FullPrice > 0 && PaidUntil < unixTimestamp ? false : true;
            // True only for the Discharged subscription value.
            SubscriptionState = _model.SubscriptionState == (int)SubscriptionModel.Discharged;
            
            // Charts are built only when the list is non-null and non-empty and its first element
            // has at least one entry. Otherwise both chart properties stay null, and only the
            // first element is ever charted.
            if(_model.Statistics != null)
            {
                if(_model.Statistics?.Count != 0)
                {
                    if (_model.Statistics[0].Statistics?.Count > 0)
                    {
                        List<ChartEntry> entriesLine = new List<ChartEntry>();
                        foreach (StatisticsList item in _model.Statistics[0].Statistics)
                        {
                            // One line point per entry, valued by its Points. The ThirdColor
                            // resource must hold a Color; it is turned into a hex string and
                            // parsed into a SkiaSharp colour.
                            entriesLine.Add(new ChartEntry(item.Points)
                            {
                                Color = SKColor.Parse(((Color) Application.Current.Resources["ThirdColor"]).ToRGBHex())
                            });
                        }
                        // Transparent background, no point markers and no filled area, so only the
                        // line itself is drawn.
                        StatisticsLineChart = new LineChart
                        {
                            Entries = entriesLine,
                            BackgroundColor = SKColor.Empty,
                            PointMode = PointMode.None,
                            LineSize = 7,
                            LineAreaAlpha = 0,
                            Margin = 0
                        };
                        // For example, Points 200 and UserPoints 50 give 100 * 50 / 200f = 25.
                        // UserPoints at or above Points gives 100, and no Points gives 0.
                        if (_model.Points > 0 && _model.Points > _model.UserPoints)
                        {
                            // 100 * UserPoints is integer arithmetic before the float division,
                            // and the result is rounded to a whole percent.
                            UserPointsPercent = (int)Math.Round(100 * _model.UserPoints / (float)_model.Points, 0);
                        }
                        else
                        {
                            UserPointsPercent = _model.Points > 0 ? 100 : 0; 
                        }

                        // Two slices that always sum to 100: first the unearned share in
                        // FirstColor, then the earned share in ThirdColor. For example, 25 percent
                        // gives slices of 75 and 25.
                        List<ChartEntry> entriesRound = new List<ChartEntry>
                        {
                            new ChartEntry(100 - UserPointsPercent)
                            {
                                Color = SKColor.Parse(((Color) Application.Current.Resources["FirstColor"]).ToRGBHex())
                            },
                            new ChartEntry(UserPointsPercent)
                            {
                                Color = SKColor.Parse(((Color) Application.Current.Resources["ThirdColor"]).ToRGBHex())
                            }
                        };
                        StatisticsRoundChart = new DonutChart
                        {
                            Entries = entriesRound,
                            BackgroundColor = SKColor.Empty,
                            HoleRadius = 0.8f,
                            Margin = 0
                        };
                    }
                }
            }
        }
    }
}
