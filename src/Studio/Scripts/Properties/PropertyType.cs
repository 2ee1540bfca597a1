/*
 * Lists the value kinds a property behaviour can convert to.
 */
namespace Studio.Scripts.Properties
{
	public enum PropertyType
	{
		Int,
		Float,
		String,
		Bool,
		Color,
		Object,
		Texture2D,
		AnimationCurve
	}
}
