/*
 * Static helpers shared across the app: image post-processing for picked files, phone number
 * formatting, small string, time and color conversions, theme palette switching, SkiaSharp bitmap
 * drawing with stretch and alignment, and app badge updates. Theme code works through
 * Application.Current.Resources. SetDefaultColor fills a fixed set of color keys from the user's
 * theme, and SetCustomColor overwrites the same keys from a design JSON or falls back to
 * SetDefaultColor. Both DrawBitmap overloads compute a scale from the stretch mode and pass the
 * scaled size to CalculateDisplayRect for placement. The static constructor builds CustomFileTypes
 * once, before any static member of the class is first used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading;
using FFImageLoading.Transformations;
using Plugin.Badge;
using Plugin.DeviceOrientation;
using SkiaSharp;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using bravirix.ViewModels.PagesViewModels;
using Application = Xamarin.Forms.Application;

namespace bravirix.Common.Helpers
{
    public static class Extensions
    {

        /// <summary>
        /// Where a drawn bitmap sits horizontally or vertically inside its destination rectangle;
        /// read by CalculateDisplayRect.
        /// </summary>
        public enum BitmapAlignment
        {
            Start = 0,
            Center = 1,
            End = 2
        }

        /// <summary>
        /// AspectFit and AspectFill share the values 2 and 3 with Uniform and UniformToFill, so
        /// they are aliases and take the same switch branches in DrawBitmap.
        /// </summary>
        public enum BitmapStretch
        {
            None = 0,
            Fill = 1,
            Uniform = 2,
            UniformToFill = 3,
            AspectFit = 2,
            AspectFill = 3
        }

        /// <summary>
        /// File picker filter built in the static constructor: uniform type identifiers on iOS and
        /// MIME types on Android; no other platform has an entry.
        /// </summary>
        public static FilePickerFileType CustomFileTypes;

        static Extensions()
        {
            var customFileType = new Dictionary<DevicePlatform, IEnumerable<string>>
            {
                {DevicePlatform.iOS, new[] { "public.utf8-plain-text", "public.plain-text", "public.text", "public.image", "public.png", "public.jpeg", "com.microsoft.bmp", "com.adobe.pdf", "kUTTypePDF", "kUTTypeGIF", "kUTTypePNG", "kUTTypeJPEG", "com.microsoft.word.doc", "com.microsoft.excel.xls", "com.microsoft.powerpoint.\u200Bppt", "org.openxmlformats.wordprocessingml.document", "org.openxmlformats.spreadsheetml.sheet", "org.openxmlformats.presentationml.presentation" } },
                {DevicePlatform.Android, new[] { "application/pdf", "image/png", "image/jpg", "image/jpeg", "application/msword", "application/vnd.ms-excel", "application/vnd.ms-powerpoint", "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "application/vnd.openxmlformats-officedocument.presentationml.presentation" } },
            };

            CustomFileTypes = new FilePickerFileType(customFileType);
        }

        /// <summary>
        /// Copies a picked image into the cache directory as a JPEG and returns the new file's full
        /// path. FFImageLoading decodes the stream and reduces it by DownSample. The image is
        /// rotated only on iOS and only when needRotate is set, then encoded at JPEG quality 60.
        /// </summary>
        public static async Task<string> ImageTransform(FileResult fileResult, bool needRotate = false)
        {
            var imageFullPath = "";
            // Orientation is read once, before the stream is opened, and it decides the rotation
            // below.
            var deviceOrientation = CrossDeviceOrientation.Current.CurrentOrientation;
            using (var srcStream = await fileResult.OpenReadAsync())
            {
                // The loader hands back srcStream as is, so the image must be read completely
                // while the surrounding using block still holds the stream open; the awaited
                // encode below happens inside that block.
                var imageTask = ImageService.Instance
                        .LoadStream((c) =>
                        {
                            return Task.FromResult(srcStream);
                        })
                        .DownSample(1500);

                if (Device.RuntimePlatform == Device.iOS && needRotate)
                {
                    // Portrait rotates by 180 degrees and both landscape values by 90. Unknown,
                    // PortraitUpsideDown and any other value leave the image as loaded.
                    switch (deviceOrientation)
                    {
                        case Plugin.DeviceOrientation.Abstractions.DeviceOrientations.Unknown:
                            break;
                        case Plugin.DeviceOrientation.Abstractions.DeviceOrientations.Portrait:
                            imageTask.Transform(new RotateTransformation(180, false, true));
                            break;
                        case Plugin.DeviceOrientation.Abstractions.DeviceOrientations.Landscape:
                            imageTask.Transform(new RotateTransformation(90, false, true));
                            break;
                        case Plugin.DeviceOrientation.Abstractions.DeviceOrientations.LandscapeRight:
                            imageTask.Transform(new RotateTransformation(90, false, true));
                            break;
                        case Plugin.DeviceOrientation.Abstractions.DeviceOrientations.PortraitUpsideDown:
                            break;
                        default:
                            break;
                    }
                };

                // The JPEG stream is copied to a new file and disposed before the source stream
                // closes.
                using (var jpgStream = await imageTask.AsJPGStreamAsync(60))
                {
                    // The file name is built from the local clock, to the millisecond.
                    imageFullPath = System.IO.Path.Combine(FileSystem.CacheDirectory, "bravirix_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".jpg");
                    using (var saveStream = File.Create(imageFullPath))
                    {
                        await jpgStream.CopyToAsync(saveStream);
                    }
                }
            }

            return imageFullPath;
        }
        /// <summary>
        /// Formats a phone string as "+C (XXX) XXX-XX-XX". Non-digits are stripped, a leading 8
        /// becomes 7, and digits past the eleventh are dropped. Example: "8 916 123 45 67" gives
        /// the digits 89161234567 and returns "+7 (916) 123-45-67". Shorter input yields a partial
        /// mask, such as "+7 (91" for "891".
        /// </summary>
        public static string PreparePhone(string phone)
        {
            // Null or empty input is returned unchanged in the else branch, so null stays null.
            var number = string.IsNullOrEmpty(phone) ? "" : phone;
            if (number.Length > 0)
            {
                var phoneNumber = "";
                for (int i = 0; i < number.Length; i++)
                {
                    if (number[i] >= '0' && number[i] <= '9')
                        phoneNumber = phoneNumber + number[i].ToString();
                }
                var phonePrepare = "";
                // Input with no digits at all, such as "abc", leaves phonePrepare empty, and the
                // method returns "".
                if (phoneNumber.Length >= 1)
                {
                    phonePrepare = "+";
                    if (phoneNumber[0] == '8')
                    {
                        phonePrepare = phonePrepare + "7";
                    }
                    else
                    {
                        phonePrepare = phonePrepare + phoneNumber[0].ToString();
                    };

                    if (phoneNumber.Length >= 2)
                        phonePrepare = phonePrepare + " (" + phoneNumber[1].ToString();
                    if (phoneNumber.Length >= 3)
                        phonePrepare = phonePrepare + phoneNumber[2].ToString();
                    // The closing parenthesis is added only once a fifth digit exists, so four
                    // digits give "+7 (916" with no ")".
                    if (phoneNumber.Length >= 4)
                    {
                        phonePrepare = phonePrepare + phoneNumber[3].ToString();
                        if (phoneNumber.Length >= 5)
                            phonePrepare = phonePrepare + ") " + phoneNumber[4].ToString();
                        if (phoneNumber.Length >= 6)
                            phonePrepare = phonePrepare + phoneNumber[5].ToString();
                        if (phoneNumber.Length >= 7)
                            phonePrepare = phonePrepare + phoneNumber[6].ToString();
                        if (phoneNumber.Length >= 8)
                            phonePrepare = phonePrepare + "-" + phoneNumber[7].ToString();
                        if (phoneNumber.Length >= 9)
                            phonePrepare = phonePrepare + phoneNumber[8].ToString();
                        if (phoneNumber.Length >= 10)
                            phonePrepare = phonePrepare + "-" + phoneNumber[9].ToString();
                        if (phoneNumber.Length >= 11)
                            phonePrepare = phonePrepare + phoneNumber[10].ToString();
                    }

                }
                return phonePrepare;
            }
            else
                return phone;
        }

        /// <summary>
        /// Keeps only digits and '+' characters, which undoes PreparePhone's spacing: "+7 (916)
        /// 123-45-67" becomes "+79161234567". Null or empty input gives "".
        /// </summary>
        public static string PackPhone(string inp)
        {
            if (string.IsNullOrEmpty(inp))
                return "";
            var prepare = "";
            for (int i = 0; i < inp.Length; i++)
            {
                if ((inp[i] >= '0' && inp[i] <= '9') || (inp[i] == '+'))
                    prepare = prepare + inp[i].ToString();
            }
            return prepare;
        }

        /// <summary>
        /// True when the extension, compared in lower case, is .png, .jpg or .jpeg. The path must
        /// not be null. An empty or all-space path returns false.
        /// </summary>
        public static bool IsImage(string fullPath)
        {
            var result = false;
            if (!string.IsNullOrEmpty(fullPath.Replace(" ", "")))
            {
                var ext = System.IO.Path.GetExtension(fullPath.ToLower());
                if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
                    result = true;
            }
            return result;
        }

        /// <summary>
        /// Cuts value to maxLength characters and appends symbol only when a cut happens, so the
        /// result may be longer than maxLength: ("Hello world", 5, "...") gives "Hello...". A null
        /// or empty value is returned as is.
        /// </summary>
        public static string TruncateString(string value, int maxLength, string symbol = "")
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return value.Length <= maxLength ? value : value.Substring(0, maxLength) + symbol;
        }

        /// <summary>
        /// Treats the value as whole seconds since the Unix epoch and returns a UTC DateTime; 86400
        /// gives one day after the epoch start. Negative values give times before it.
        /// </summary>
        public static DateTime UnixTimestampToDateTime(this Int64 unixTime)
        {
            var epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            Int64 ticks = unixTime * TimeSpan.TicksPerSecond;
            return new DateTime(epochStart.Ticks + ticks, System.DateTimeKind.Utc);
        }

        /// <summary>
        /// Flattens a translucent color onto white: each channel becomes channel × A + (1 − A).
        /// With A = 0.3 and R = 0, the new R is 0.7. The result is fully opaque.
        /// </summary>
        public static Color RemoveAlphaChannel(this Color color)
        {
            double inverseAlpha = 1 - color.A;
            var newR = color.R * color.A + inverseAlpha;
            var newG = color.G * color.A + inverseAlpha;
            var newB = color.B * color.A + inverseAlpha;

            return Color.FromRgb(newR, newG, newB);
        }

        /// <summary>
        /// Looks up value as a key in the current localization resources. If the lookup throws any
        /// exception, the key itself is returned.
        /// </summary>
        public static string TryTranslate(this string value)
        {
            try
            {
                return LocalizationResourceManager.Current.GetValue(value);
            }
            catch
            {
                return value;
            }
        }

        /// <summary>
        /// When the hex string has nine characters, the two after '#' are removed, so "#FF112233"
        /// becomes "#112233". A string of any other length is returned unchanged.
        /// </summary>
        public static string ToRGBHex(this Color color)
        {
            var hexWithAlpha = color.ToHex();
            if (hexWithAlpha.Length == 9)
            {
                return hexWithAlpha.Remove(1, 2);
            }
            else return hexWithAlpha;
        }

        /// <summary>
        /// Runs action, then waits interval, until the token is cancelled. The first run happens at
        /// once, and the time between starts is the action's duration plus interval. Cancellation
        /// that surfaces as TaskCanceledException ends the loop quietly; any other exception from
        /// action reaches the caller.
        /// </summary>
        public static async Task PeriodicAsync(
            Func<CancellationToken, Task> action,
            TimeSpan interval,
            CancellationToken cancellationToken = default)
        {
            try
            {
                while (true)
                {
                    await action(cancellationToken);

                    await Task.Delay(interval, cancellationToken);
                }
            }
            catch (TaskCanceledException)
            {
                // ignored
            }
        }

        /// <summary>
        /// Returns true when the number's text shows more than two digits after the decimal point.
        /// It formats with '.' as the separator, drops the integer part and the point, and counts
        /// what is left: 12.345 leaves "345", length 3, so true; 12.34 gives false. Trailing zeros
        /// that decimal keeps, as in 1.500m, count too.
        /// </summary>
        public static bool GetDigitsCount(decimal number)
        {
            var numberText = number.ToString(new NumberFormatInfo() { NumberDecimalSeparator = "." });
            var length = numberText.Contains(".") ? numberText.Remove(0, Math.Truncate(number).ToString().Length + 1).Length : 0;
            if (length > 2)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Writes the app's shared color resources from App.CurrentUserDesignTheme. "dark" copies
        /// the DefaultDark* resources, and "custom" with exactly eight colors uses the saved
        /// design. Any other value, including a custom theme without eight colors, copies the
        /// Default* resources. The Default resource keys must exist, or the cast fails.
        /// </summary>
        public static void SetDefaultColor()
        {
            List<ItemColor> designList = new List<ItemColor>();
            if (App.CurrentUserDesignTheme == "custom" && !string.IsNullOrEmpty(App.CurrentUserCustomDesign))
            {
                // Only the JSON values are kept, in the order the dictionary enumerates them;
                // positions 0 to 7 then map to FirstColor through EighthColor.
                designList = new Dictionary<string, string>(JsonSerializer.Deserialize<Dictionary<string, string>>(App.CurrentUserCustomDesign)).Select(c => new ItemColor { ColorCode = c.Value }).ToList();
            }

            if (App.CurrentUserDesignTheme == "dark")
            {
                Application.Current.Resources["FirstColor"] = (Color)Application.Current.Resources["DefaultDarkFirstColor"];
                Application.Current.Resources["SecondColor"] = (Color)Application.Current.Resources["DefaultDarkSecondColor"];
                Application.Current.Resources["ThirdColor"] = (Color)Application.Current.Resources["DefaultDarkThirdColor"];
                Application.Current.Resources["FourthColor"] = (Color)Application.Current.Resources["DefaultDarkFourthColor"];
                Application.Current.Resources["FifthColor"] = (Color)Application.Current.Resources["DefaultDarkFifthColor"];
                Application.Current.Resources["SixthColor"] = (Color)Application.Current.Resources["DefaultDarkSixthColor"];
                Application.Current.Resources["SeventhColor"] = (Color)Application.Current.Resources["DefaultDarkSeventhColor"];
                Application.Current.Resources["EighthColor"] = (Color)Application.Current.Resources["DefaultDarkEighthColor"];

                Application.Current.Resources["PrimaryTextColor"] = (Color)Application.Current.Resources["DefaultDarkSecondColor"];
                Application.Current.Resources["PrimaryAltTextColor"] = (Color)Application.Current.Resources["DefaultDarkFourthColor"];
                Application.Current.Resources["PrimaryAlt2TextColor"] = (Color)Application.Current.Resources["DefaultDarkThirdColor"];
                Application.Current.Resources["SecondaryTextColor"] = (Color)Application.Current.Resources["DefaultDarkFifthColor"];
                Application.Current.Resources["TertiaryTextColor"] = (Color)Application.Current.Resources["DefaultDarkSecondColor"];

                // The dark background is the fourth dark color at 94% alpha, flattened onto white
                // by RemoveAlphaChannel.
                Application.Current.Resources["BackgroundColor"] = ((Color)Application.Current.Resources["DefaultDarkFourthColor"]).MultiplyAlpha(0.94).RemoveAlphaChannel();
                Application.Current.Resources["MeMassegeColor"] = Color.FromHex("#4A4A4A");

            }

            else if (App.CurrentUserDesignTheme == "custom" && designList.Count == 8)
            {
                // This mapping, including the text colors and the 0.3 alpha backgrounds, is
                // repeated in SetCustomColor. Changing one without the other makes the two paths
                // differ.
                Application.Current.Resources["FirstColor"] = Color.FromHex(designList[0].ColorCode);
                Application.Current.Resources["SecondColor"] = Color.FromHex(designList[1].ColorCode);
                Application.Current.Resources["ThirdColor"] = Color.FromHex(designList[2].ColorCode);
                Application.Current.Resources["FourthColor"] = Color.FromHex(designList[3].ColorCode);
                Application.Current.Resources["FifthColor"] = Color.FromHex(designList[4].ColorCode);
                Application.Current.Resources["SixthColor"] = Color.FromHex(designList[5].ColorCode);
                Application.Current.Resources["SeventhColor"] = Color.FromHex(designList[6].ColorCode);
                Application.Current.Resources["EighthColor"] = Color.FromHex(designList[7].ColorCode);

                Application.Current.Resources["PrimaryTextColor"] = Color.FromHex(designList[1].ColorCode);
                Application.Current.Resources["PrimaryAltTextColor"] = Color.FromHex(designList[1].ColorCode);
                Application.Current.Resources["PrimaryAlt2TextColor"] = Color.FromHex(designList[1].ColorCode);
                Application.Current.Resources["SecondaryTextColor"] = Color.FromHex(designList[4].ColorCode);
                Application.Current.Resources["TertiaryTextColor"] = Color.FromHex(designList[3].ColorCode);

                Application.Current.Resources["BackgroundColor"] = Color.FromHex(designList[0].ColorCode).MultiplyAlpha(0.3).RemoveAlphaChannel();
                Application.Current.Resources["MeMassegeColor"] = Color.FromHex(designList[4].ColorCode).MultiplyAlpha(0.3).RemoveAlphaChannel();

            }
            else
            {
                Application.Current.Resources["FirstColor"] = (Color)Application.Current.Resources["DefaultFirstColor"];
                Application.Current.Resources["SecondColor"] = (Color)Application.Current.Resources["DefaultSecondColor"];
                Application.Current.Resources["ThirdColor"] = (Color)Application.Current.Resources["DefaultThirdColor"];
                Application.Current.Resources["FourthColor"] = (Color)Application.Current.Resources["DefaultFourthColor"];
                Application.Current.Resources["FifthColor"] = (Color)Application.Current.Resources["DefaultFifthColor"];
                Application.Current.Resources["SixthColor"] = (Color)Application.Current.Resources["DefaultSixthColor"];
                Application.Current.Resources["SeventhColor"] = (Color)Application.Current.Resources["DefaultSeventhColor"];
                Application.Current.Resources["EighthColor"] = (Color)Application.Current.Resources["DefaultEighthColor"];

                Application.Current.Resources["PrimaryTextColor"] = (Color)Application.Current.Resources["DefaultSecondColor"];
                Application.Current.Resources["PrimaryAltTextColor"] = (Color)Application.Current.Resources["DefaultSecondColor"];
                Application.Current.Resources["PrimaryAlt2TextColor"] = (Color)Application.Current.Resources["DefaultSecondColor"];
                Application.Current.Resources["SecondaryTextColor"] = (Color)Application.Current.Resources["DefaultFifthColor"];
                Application.Current.Resources["TertiaryTextColor"] = (Color)Application.Current.Resources["DefaultFourthColor"];

                // The light background and the own-message color are the first and fifth colors at
                // 30% alpha, flattened onto white.
                Application.Current.Resources["BackgroundColor"] = ((Color)Application.Current.Resources["DefaultFirstColor"]).MultiplyAlpha(0.3).RemoveAlphaChannel();
                Application.Current.Resources["MeMassegeColor"] = ((Color)Application.Current.Resources["DefaultFifthColor"]).MultiplyAlpha(0.3).RemoveAlphaChannel();
            }
        }

        /// <summary>
        /// Applies a design JSON of color values to the same resource keys as SetDefaultColor. It
        /// is used only when it has exactly eight values, App.PriorityCourseDesign is true and the
        /// text differs from defaultDesign; otherwise SetDefaultColor restores the user's theme.
        /// </summary>
        public static void SetCustomColor(this string design)
        {
            var defaultDesign = "{\"color1\":\"#D9E3E3\",\"color2\":\"#000000\",\"color3\":\"#32E388\",\"color4\":\"#FFFFFF\",\"color5\":\"#A9A9A8\",\"color6\":\"#6B32E3\",\"color7\":\"#F2512D\",\"color8\":\"#FFC632\"}";
            List<ItemColor> designList = new Dictionary<string, string>(JsonSerializer.Deserialize<Dictionary<string, string>>(design)).Select(c => new ItemColor { ColorCode = c.Value }).ToList();
            // The comparison with defaultDesign is exact text equality, so the same colors written
            // with other spacing or key order count as a different design.
            if (designList.Count == 8 && App.PriorityCourseDesign && design != defaultDesign)
            {
                Application.Current.Resources["FirstColor"] = Color.FromHex(designList[0].ColorCode);
                Application.Current.Resources["SecondColor"] = Color.FromHex(designList[1].ColorCode);
                Application.Current.Resources["ThirdColor"] = Color.FromHex(designList[2].ColorCode);
                Application.Current.Resources["FourthColor"] = Color.FromHex(designList[3].ColorCode);
                Application.Current.Resources["FifthColor"] = Color.FromHex(designList[4].ColorCode);
                Application.Current.Resources["SixthColor"] = Color.FromHex(designList[5].ColorCode);
                Application.Current.Resources["SeventhColor"] = Color.FromHex(designList[6].ColorCode);
                Application.Current.Resources["EighthColor"] = Color.FromHex(designList[7].ColorCode);

                Application.Current.Resources["PrimaryTextColor"] = Color.FromHex(designList[1].ColorCode);
                Application.Current.Resources["PrimaryAltTextColor"] = Color.FromHex(designList[1].ColorCode);
                Application.Current.Resources["PrimaryAlt2TextColor"] = Color.FromHex(designList[1].ColorCode);
                Application.Current.Resources["SecondaryTextColor"] = Color.FromHex(designList[4].ColorCode);
                Application.Current.Resources["TertiaryTextColor"] = Color.FromHex(designList[3].ColorCode);

                Application.Current.Resources["BackgroundColor"] = Color.FromHex(designList[0].ColorCode).MultiplyAlpha(0.3).RemoveAlphaChannel();
                Application.Current.Resources["MeMassegeColor"] = Color.FromHex(designList[4].ColorCode).MultiplyAlpha(0.3).RemoveAlphaChannel();
            }
            else
            {
                SetDefaultColor();
            }
        }

        /// <summary>
        /// Turns on the iOS safe area for device models whose lowercase identifier contains
        /// "iphone11" or equals "iphone10,3". It never turns it off for other models.
        /// </summary>
        public static void SetIPhoneSafeArea(this ContentPage page)
        {
            if (DeviceInfo.Model.ToLower().Contains("iphone11") || DeviceInfo.Model.ToLower() == "iphone10,3")
            {
                page.On<iOS>().SetUseSafeArea(true);
            }
        }

        /// <summary>
        /// Decodes an embedded resource from the assembly that defines type; resourceID must be the
        /// full manifest resource name. The stream is disposed once decoding returns.
        /// </summary>
        public static SKBitmap LoadBitmapResource(Type type, string resourceID)
        {
            var assembly = type.GetTypeInfo().Assembly;

            using (var stream = assembly.GetManifestResourceStream(resourceID))
            {
                return SKBitmap.Decode(stream);
            }
        }

        /// <summary>
        /// Packs the channels with red in the lowest byte and alpha in the highest: (255, 0, 0)
        /// gives 0xFF0000FF. RgbaGetBytes reverses this.
        /// </summary>
        public static uint RgbaMakePixel(byte red, byte green, byte blue, byte alpha = 255)
        {
            return
                ((uint)alpha << 24) |
                ((uint)blue << 16) |
                ((uint)green << 8) |
                ((uint)red << 0);
        }

        /// <summary>
        /// Each cast to byte keeps the low eight bits of the shifted value, so the four bytes come
        /// back in the order RgbaMakePixel packed them.
        /// </summary>
        public static void RgbaGetBytes(this uint pixel,
                                        out byte red, out byte green, out byte blue, out byte alpha)
        {
            red = (byte)(pixel >> 0);
            green = (byte)(pixel >> 8);
            blue = (byte)(pixel >> 16);
            alpha = (byte)(pixel >> 24);
        }

        /// <summary>
        /// Blue goes in the lowest byte and alpha in the highest: blue 0x11, green 0x22 and red
        /// 0x33 give 0xFF332211. BgraGetBytes reverses this.
        /// </summary>
        public static uint BgraMakePixel(byte blue, byte green, byte red, byte alpha = 255)
        {
            return
                ((uint)alpha << 24) |
                ((uint)red << 16) |
                ((uint)green << 8) |
                ((uint)blue << 0);
        }

        public static void BgraGetBytes(this uint pixel,
                                        out byte blue, out byte green, out byte red, out byte alpha)
        {
            blue = (byte)(pixel >> 0);
            green = (byte)(pixel >> 8);
            red = (byte)(pixel >> 16);
            alpha = (byte)(pixel >> 24);
        }

        /// <summary>
        /// Draws bitmap into dest according to the stretch mode. Fill ignores the aspect ratio, and
        /// None keeps the natural size. Uniform scales the bitmap to fit inside dest. UniformToFill
        /// scales it to cover dest and may extend past it, since nothing here clips. Example: a
        /// 200×100 bitmap in a 100×100 dest gets scale 0.5 and a 100×50 rect at top 25 under
        /// Uniform. Under UniformToFill it gets scale 1 and, when centered, left −50.
        /// </summary>
        public static void DrawBitmap(this SKCanvas canvas, SKBitmap bitmap, SKRect dest,
                                      BitmapStretch stretch, BitmapAlignment horizontal = BitmapAlignment.Center, BitmapAlignment vertical = BitmapAlignment.Center, SKPaint paint = null)
        {
            // Stretch = Fill
            if (stretch == BitmapStretch.Fill)
            {
                canvas.DrawBitmap(bitmap, dest, paint);
                return;
            }

            // Other stretch modes
            var scale = 1f;

            switch (stretch)
            {
                case BitmapStretch.Uniform:
                    scale = Math.Min(dest.Width / bitmap.Width, dest.Height / bitmap.Height);
                    break;
                case BitmapStretch.UniformToFill:
                    scale = Math.Max(dest.Width / bitmap.Width, dest.Height / bitmap.Height);
                    break;
                case BitmapStretch.None:
                case BitmapStretch.Fill:
                default:
                    break;
            }
            // Every mode other than Uniform and UniformToFill keeps scale 1 here.
            var destination = CalculateDisplayRect(dest, scale * bitmap.Width, scale * bitmap.Height, horizontal, vertical);

            canvas.DrawBitmap(bitmap, destination, paint);
        }

        /// <summary>
        /// Works like the overload above but draws only the source rectangle of bitmap, and the
        /// scale comes from the size of source instead of the whole bitmap.
        /// </summary>
        public static void DrawBitmap(this SKCanvas canvas, SKBitmap bitmap, SKRect source, SKRect dest,
                                      BitmapStretch stretch, BitmapAlignment horizontal = BitmapAlignment.Center, BitmapAlignment vertical = BitmapAlignment.Center, SKPaint paint = null)
        {
            // Stretch = Fill
            if (stretch == BitmapStretch.Fill)
            {
                canvas.DrawBitmap(bitmap, source, dest, paint);
                return;
            }

            // Other stretch modes
            var scale = 1f;

            switch (stretch)
            {
                case BitmapStretch.Uniform:
                    scale = Math.Min(dest.Width / source.Width, dest.Height / source.Height);
                    break;
                case BitmapStretch.UniformToFill:
                    scale = Math.Max(dest.Width / source.Width, dest.Height / source.Height);
                    break;
                case BitmapStretch.None:
                case BitmapStretch.Fill:
                default:
                    break;
            }
            var destination = CalculateDisplayRect(dest, scale * source.Width, scale * source.Height, horizontal, vertical);
            canvas.DrawBitmap(bitmap, source, destination, paint);
        }

        /// <summary>
        /// Places a bmpWidth × bmpHeight rectangle inside dest: offsets are computed relative to
        /// dest, then shifted by dest.Left and dest.Top. Offsets go negative when the size exceeds
        /// dest; for example, End with width 200 in a 100-wide dest gives left −100.
        /// </summary>
        private static SKRect CalculateDisplayRect(SKRect dest, float bmpWidth, float bmpHeight,
                                                   BitmapAlignment horizontal, BitmapAlignment vertical)
        {
            var left = 0f;
            var top = 0f;

            switch (horizontal)
            {
                case BitmapAlignment.Center:
                    left = (dest.Width - bmpWidth) / 2;
                    break;
                case BitmapAlignment.End:
                    left = dest.Width - bmpWidth;
                    break;
                case BitmapAlignment.Start:
                default:
                    break;
            }

            switch (vertical)
            {
                case BitmapAlignment.Center:
                    top = (dest.Height - bmpHeight) / 2;
                    break;
                case BitmapAlignment.End:
                    top = dest.Height - bmpHeight;
                    break;
                case BitmapAlignment.Start:
                default:
                    break;
            }
            left += dest.Left;
            top += dest.Top;
            return new SKRect(left, top, left + bmpWidth, top + bmpHeight);
        }

        /// <summary>
        /// Negative counts are treated as 0, and 0 clears the badge instead of showing it.
        /// </summary>
        public static void SetAppBadgeCount(int count)
        {
            if (count < 0)
                count = 0;

            if (count > 0)
            {
                CrossBadge.Current.SetBadge(count);
            }
            else
            {
                CrossBadge.Current.ClearBadge();
            }
        }
    }
}
