namespace Jalvorix.MotionLibrary
{

    /// <summary>
    /// Version strings are assembled from fixed parts; an empty Release tag drops that segment.
    /// </summary>
    public class MotionLibraryVersion
    {
        /// <summary>
        /// Version string
        /// This is inserted by a build script.
        /// </summary>
        public static string Version
        {
            get
            {
                // With the current values this gives "1.3.0".
                if (string.IsNullOrEmpty(Release))
                    return $"{Major}.{Minor}.{Patch}";
                else
                    return $"{Major}.{Minor}.{Patch}-{Release}";
            }
        }

        /// <summary>
        /// Version string
        /// This is inserted by a build script.
        /// </summary>
        public static string FullVersion
        {
            get
            {
                // With the current values this gives "1.3.0-15a969fd".
                if (string.IsNullOrEmpty(Release))
                    return $"{Major}.{Minor}.{Patch}-{Build}";
                else
                    return $"{Major}.{Minor}.{Patch}-{Release}-{Build}";
            }
        }

        /// <summary>
        /// Major version.
        /// This is inserted by a build script.
        /// </summary>
        public static int Major { get { return 1; } }

        /// <summary>
        /// Minor version.
        /// This is inserted by a build script.
        /// </summary>
        public static int Minor { get { return 3; } }

        /// <summary>
        /// Patch version.
        /// This is inserted by a build script.
        /// </summary>
        public static int Patch { get { return 0; } }

        /// <summary>
        /// Release tag
        /// This is inserted by a build script.
        /// </summary>
        public static string Release { get { return ""; } }

        /// <summary>
        /// Build number
        /// This is inserted by a build script.
        /// </summary>
        public static string Build { get { return "15a969fd"; } }

    }
}
