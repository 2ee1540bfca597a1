/*
 * An empty component that gets all of its behaviour from its actor-linked base class.
 */
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	public class PlaybackBodyModelWriter : SmartsuitStudioLinked<SmartsuitStudioActor>
	{
	}
}
