/*
 * A named menu option paired with an Action delegate as its handler.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
public struct MacMenuOption {
    public string name;
    public Action handle;
}
}
