/*
 * An entry rule that accepts every valuable, ignoring both the valuable and the instancer.
 */
using Jalvorix.Smartsuit;

namespace Studio.Scripts.Definitions.Generics
{
	public class AcceptEntryRuleTrue : IAcceptEntryRule
	{
		public bool AcceptEntry<T>(T valuable, ValuableGenericInstancer instancer) where T : IValuable
		{
			return true;
		}
	}
}
