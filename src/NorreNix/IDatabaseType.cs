/*
 * Record identity made of a settable Guid and integer Version.
 */
using System;

namespace NorreNix {
public interface IDatabaseType {
    Guid Guid { get; set; }
    int Version { get; set; }
}
}
