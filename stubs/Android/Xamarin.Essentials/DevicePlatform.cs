// Stand-in for the Xamarin.Essentials package: only the members this app calls.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// A platform by name, equal when the names are.
    /// </summary>
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string name;

        private DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        /// <summary>
        /// This stub has only Android, iOS and Unknown. The library's DevicePlatform also offers
        /// UWP, macOS, tvOS, watchOS and Tizen.
        /// </summary>
        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

        public static bool operator ==(DevicePlatform left, DevicePlatform right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DevicePlatform left, DevicePlatform right)
        {
            return !left.Equals(right);
        }

        public bool Equals(DevicePlatform other)
        {
            return string.Equals(name, other.name, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return obj is DevicePlatform other && Equals(other);
        }

        public override int GetHashCode()
        {
            return name == null ? 0 : StringComparer.Ordinal.GetHashCode(name);
        }

        public override string ToString()
        {
            return name ?? string.Empty;
        }
    }
}
