/*
 * A named menu entry holding an array of MacMenuOption choices.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
public struct MacMenuItem {
    public string name;
    public MacMenuOption[] options;
}
}
