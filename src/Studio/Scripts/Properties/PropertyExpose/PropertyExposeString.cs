/*
 * Binds the generic exposer to string values and a UnityEventString.
 */
namespace Studio.Scripts.Properties.PropertyExpose
{
	public class PropertyExposeString : PropertyExposeGeneric<string, UnityEventString>
	{
		
	}
}
