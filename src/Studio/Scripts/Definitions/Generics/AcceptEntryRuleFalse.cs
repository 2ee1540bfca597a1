/*
 * An entry rule that rejects every valuable, ignoring both the valuable and the instancer.
 */
using Jalvorix.Smartsuit;

namespace Studio.Scripts.Definitions.Generics
{
	public class AcceptEntryRuleFalse : IAcceptEntryRule
	{
		public bool AcceptEntry<T>(T valuable, ValuableGenericInstancer instancer) where T : IValuable
		{
			return false;
		}
	}
}
