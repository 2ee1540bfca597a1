/*
 * Decides whether an item is accepted as an entry. Anything that is not a SmartGloves is accepted,
 * and so is any glove without a parent. A glove is refused only when its parent is a Bin whose
 * BinSuit has an Actor.
 */
using System;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Generics;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;

namespace Studio.Scripts.Smartgloves.UI
{
    using SmartGloves = global::Jalvorix.Smartsuit.Studio.SmartGloves;

    [System.Serializable]
    public class SmartGlovesAcceptRuleEntry : IAcceptEntryRule
    {
        public bool AcceptEntry<T>(T valuable, ValuableGenericInstancer instancer) where T : IValuable
        {
	        SmartGloves glove = valuable as SmartGloves;
	        // False when the parent is not a Bin, or when the suit or its actor is missing.
	        var suitConnected = (glove?.Parent as global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin)?.BinSuit?.Actor != null;
	        var dummyConnected = (glove?.Parent as global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin)?.SmartGlovesBody;
	        if (glove != null)
	        {
		        if (glove.Parent == null)
		        {
			 
			        return true;
		        }

		        if (suitConnected)
		        {
			        
			        return false;
		        }
	        }

	        return true;
        }
    }
}
