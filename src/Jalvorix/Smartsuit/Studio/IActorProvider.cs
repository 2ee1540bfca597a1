/*
 * Exposes a SmartsuitStudioActor through a read-only Actor property.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio {
public interface IActorProvider {
    public SmartsuitStudioActor Actor { get; }
}
}
