/*
 * Entry rule that admits only motion library clips whose ownership, read from the entitlement data
 * source, matches the configured state; any other valuable type is rejected.
 */
using System;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit;
using Studio.Scripts.Definitions.Generics;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
  [Serializable]
  public class AcceptEntrySelectedClipByOwnership : IAcceptEntryRule {
    public enum OwnershipState {
      OWNED = 0,
      NOT_OWNED = 1,
    }

    [SerializeField] private MotionLibraryEntitlementDataSource _entitlements;
    [SerializeField] private OwnershipState _state;

    private bool AcceptEntryTyped(MotionLibraryClip value) {
      bool owned = _entitlements.ContainsValue(value.AsValue());
      // OWNED admits clips found among the entitlements, NOT_OWNED admits clips missing from them.
      return owned && _state == OwnershipState.OWNED || !owned && _state == OwnershipState.NOT_OWNED;
    }
    public bool AcceptEntry<T>(T valuable, ValuableGenericInstancer instancer) where T : IValuable {
      if (valuable is MotionLibraryClip value) return AcceptEntryTyped(value);
      return false;
    }
  }
}
