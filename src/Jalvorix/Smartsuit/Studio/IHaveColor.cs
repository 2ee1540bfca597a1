/*
 * Exposes a read-only Unity Color through MyColor.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
public interface IHaveColor {
    public Color MyColor { get; }
}
}
