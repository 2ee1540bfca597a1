/*
 * Reference type that binds LiveConfiguration values to their variable asset type.
 */
namespace Studio.Scripts.Live.Configuration {
	
	public class LiveConfigurationReference : VariableReference<LiveConfiguration, LiveConfigurationVariable> {
	}
}
