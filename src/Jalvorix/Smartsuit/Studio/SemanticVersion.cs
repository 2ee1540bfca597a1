/*
 * Holds a major.minor.patch version and formats it as text, appending "-release" only when the
 * release tag is non-empty, e.g. 1.2.3-beta.
 */
using System;
using Jalvorix.Smartsuit;

namespace Jalvorix.Smartsuit.Studio {

    public class SemanticVersion {
        public int major;
        public int minor;
        public int patch;
        public string release;

        public override string ToString() {
            if (!String.IsNullOrEmpty(release)) {
                return String.Format("{0}.{1}.{2}-{3}", major, minor, patch, release);
            }
            return String.Format("{0}.{1}.{2}", major, minor, patch);
        }
    }
}
