/*
 * Turns the shared input data into a list of byte arrays that callers send one by one.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;

namespace Studio.Scripts.Live.Serializers {
	public interface ILiveSerializer : IValuable{
		List<byte[]> Serialize(StudioInputData input);
	}
}
