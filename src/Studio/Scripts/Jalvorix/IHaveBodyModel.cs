/*
 * Exposes a BodyModel through the read-only Profile property.
 */
using Jalvorix.Smartsuit;

namespace Studio.Scripts.Jalvorix {
public interface IHaveBodyModel {
    BodyModel Profile { get; }
}
}
