using UnityEngine;
using static Puppet;

/// <summary>
/// Network-fed puppet; nothing is initialised here yet.
/// </summary>
public class NetPuppet : MonoPuppet
{
    private StateBuffer[] m_buffers;
	public double interpolationBackTime = 0.1;
    // Use this for initialization
    void Awake()
    {

    }

}
