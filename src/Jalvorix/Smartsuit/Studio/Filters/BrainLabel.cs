/*
 * A name paired with an untyped object value, which may be null.
 */
namespace Jalvorix.Smartsuit.Studio.Filters {
    public struct BrainLabel {
        public string name;
        public object value;
    }
}
