using UnityEngine;
using static Puppet;

/// <summary>
/// Network-fed puppet; its buffers are not initialised yet.
/// </summary>
public class NetPuppet : MonoPuppet
{
    private StateBuffer[] m_buffers;
	public double interpolationBackTime = 0.1;
    // Use this for initialization
    void Awake()
    {
        this._puppet = new Puppet(this.transform);
        this.init();
    }

}
