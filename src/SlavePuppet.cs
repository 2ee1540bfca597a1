/*
 * Each frame copies the pose of Origin onto the NetPuppet on this object, which Start marks as a
 * non-master.
 */
using UnityEngine;
using static Puppet;

public class SlavePuppet : MonoBehaviour
{
	public NetPuppet Origin;
	private NetPuppet Destination;

	void Start()
	{
		Destination = GetComponent<NetPuppet>();
		Destination._puppet.Master = false;
	}

	void Update()
	{
		Puppet.Retarget(ref Destination._puppet, ref Origin._puppet);
	}
}
