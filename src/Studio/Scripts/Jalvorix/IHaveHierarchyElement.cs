/*
 * Exposes an IHierarchyElement through a read-only property.
 */
using Studio.Scripts.Definitions.Valuables;

namespace Studio.Scripts.Jalvorix {
public interface IHaveHierarchyElement {
    IHierarchyElement HierarchyElement { get; }
}
}
