namespace DRADEVO.Controls
{
    /// <summary>
    /// Cached boxed boolean values.
    /// </summary>
    internal static class BooleanBoxes
    {
        /// <summary>
        /// Boxed true value.
        /// </summary>
        internal static object TrueBox = true;

        /// <summary>
        /// Boxed false value.
        /// </summary>
        internal static object FalseBox = false;

        /// <summary>
        /// Returns the cached box for the specified value.
        /// </summary>
        internal static object Box(bool value)
        {
            // Returning the two shared boxes avoids allocating a new object each time a bool is
            // boxed.
            if (value)
            {
                return TrueBox;
            }

            return FalseBox;
        }
    }
}
