// Stand-in for the Xamarin.Essentials package: only the members this app calls.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The kind of device by name, equal when the names are.
    /// </summary>
    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        private readonly string name;

        private DeviceIdiom(string name)
        {
            this.name = name;
        }

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        /// <summary>
        /// This stub has only Phone, Tablet and Unknown. The library's DeviceIdiom also offers
        /// Desktop, TV and Watch.
        /// </summary>
        public static DeviceIdiom Unknown { get; } = new DeviceIdiom("Unknown");

        public static bool operator ==(DeviceIdiom left, DeviceIdiom right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DeviceIdiom left, DeviceIdiom right)
        {
            return !left.Equals(right);
        }

        public bool Equals(DeviceIdiom other)
        {
            return string.Equals(name, other.name, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return obj is DeviceIdiom other && Equals(other);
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
