/*
 * A version "major.minor.patch[-prerelease][+build]" (missing minor or patch count as 0) that
 * compares by its numbers, a pre-release coming before its release; build data is ignored.
 */
using System;
using System.Globalization;

namespace Alsanor.Semver
{
    public class SemVersion : IComparable<SemVersion>
    {
        public int Major { get; private set; }
        public int Minor { get; private set; }
        public int Patch { get; private set; }
        public string Prerelease { get; private set; }

        public static SemVersion Parse(string version)
        {
            // A null version throws NullReferenceException here.
            var text = version.Trim();
            // Build data is cut off before looking for a dash, so "1.2.3+build-7" has no
            // pre-release.
            var plus = text.IndexOf('+');
            if (plus >= 0)
            {
                text = text.Substring(0, plus);
            }
            // The first dash splits, so "1.0.0-rc-1" has the pre-release "rc-1". Without a dash,
            // Prerelease is "".
            var dash = text.IndexOf('-');
            var prerelease = dash >= 0 ? text.Substring(dash + 1) : "";
            var parts = (dash >= 0 ? text.Substring(0, dash) : text).Split('.');
            if (parts.Length > 3)
            {
                throw new FormatException("Invalid version: " + version);
            }
            return new SemVersion
            {
                Major = int.Parse(parts[0], CultureInfo.InvariantCulture),
                Minor = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 0,
                Patch = parts.Length > 2 ? int.Parse(parts[2], CultureInfo.InvariantCulture) : 0,
                Prerelease = prerelease
            };
        }

        public int CompareTo(SemVersion other)
        {
            if (other == null)
            {
                // Any version sorts after null.
                return 1;
            }
            var result = Major.CompareTo(other.Major);
            if (result == 0) result = Minor.CompareTo(other.Minor);
            if (result == 0) result = Patch.CompareTo(other.Patch);
            // Equal numbers with the same pre-release (both "" for releases) give 0.
            if (result != 0 || Prerelease == other.Prerelease)
            {
                return result;
            }
            if (Prerelease.Length == 0 || other.Prerelease.Length == 0)
            {
                // A release sorts after its own pre-release: 1.0.0 against 1.0.0-beta gives 1.
                return Prerelease.Length == 0 ? 1 : -1;
            }
            // Compared character by character, so "alpha" comes before "beta" and "rc.10" before
            // "rc.2".
            return string.CompareOrdinal(Prerelease, other.Prerelease);
        }
    }
}
