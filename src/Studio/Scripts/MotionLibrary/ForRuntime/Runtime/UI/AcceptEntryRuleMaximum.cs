/*
 * Accepts an entry only while the instancer holds fewer than maxNumber items, so maxNumber 3
 * admits counts 0, 1 and 2.
 */
using System;
using Jalvorix.Smartsuit;
using Studio.Scripts.Definitions.Generics;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
  [Serializable]
  public class AcceptEntryRuleMaximum : IAcceptEntryRule {
    [SerializeField] private int maxNumber;
    public bool AcceptEntry<T>(T valuable, ValuableGenericInstancer instancer) where T : IValuable {
      return instancer.Count < maxNumber;
    }
  }
}
