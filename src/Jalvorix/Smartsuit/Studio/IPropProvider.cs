/*
 * Exposes a Prop through a read-only property.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
public interface IPropProvider {
    public Prop Prop { get; }
}
}
