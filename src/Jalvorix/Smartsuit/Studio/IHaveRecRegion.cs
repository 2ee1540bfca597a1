/*
 * Declares a read-only recording region that implementing types expose as a RecRegion.
 */
using NorreNix;

namespace Jalvorix.Smartsuit.Studio {
    public interface IHaveRecRegion {
        RecRegion RecordingRegion { get; }
    }
}
