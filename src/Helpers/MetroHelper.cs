using System;

namespace RetroUIStart.Helpers
{
    /// <summary>
    /// String helpers for the modern-app lookups; kept free of WPF and Windows types.
    /// </summary>
    public static class MetroHelper
    {
        /// <summary>
        /// True when s contains value, ignoring case.
        /// </summary>
        public static bool ContainsIgnoreCase(this string s, string value)
        {
            return s.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
