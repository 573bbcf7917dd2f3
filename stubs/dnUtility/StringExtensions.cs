// Stand-in for the host program's dnUtility library.
namespace dnUtility
{
    public static class StringExtensions
    {
        /// <summary>
        /// Compares both strings trimmed and upper-cased. For example, "eur " equals "EUR".
        /// </summary>
        public static bool EqualsUpperTrimmed(this string value, string other)
        {
            return value?.Trim().ToUpper() == other?.Trim().ToUpper();
        }
    }
}
