/*
 * Copies a master's pose and keeps one contact point pinned in place so the figure walks instead
 * of sliding. The anchor is either the lowest bone (classicMonkey) or the lowest of MonkeyPoints,
 * measured in this object's local height. Each frame the hip is shifted so the anchor stays at
 * monkeyPosition. When another point becomes lowest it takes over as the anchor. Releasing N
 * recentres the hip horizontally and resets the anchor and the centre-of-mass spring.
 */
using static Puppet;
using UnityEngine;

public class SimplePuppet : MonoPuppet
{
    public Vector3 CenterOfMass
    {
        get
        {
            // Plain average of the world positions of the assigned bones; every bone counts
            // equally.
            Vector3 sum = Vector3.zero;
            int counter = 0;
            for (int i = 0; i < _puppet.Bones.Length; i++)
            {
                if (_puppet.Bones[i])
                {
                    sum += _puppet.Bones[i].position;
                    counter++;
                }
            }
            return sum / counter;
        }
        set
        {
            Vector3 shift = CenterOfMass - value;
            _puppet.Bone(Limp.Hip).position += shift;
        }
    }

    private bool Monkey = true;
    private int monkeybone = -1;
    private Vector3 monkeyPosition = Vector3.zero;

    private int monkeypoint = -1;

    public bool findMonkeys=false;
    public bool classicMonkey=false;
    public Transform[] MonkeyPoints;

    private Vector3 com;
    private Vector3 pcom;
	private Vector3 vel;

    public SmoothingSpring comspring;

    void Start()
    {
        if(findMonkeys) Debug.Log("no find monkeys yet");

        // Picks the initial anchors from the start pose.
        monkeybone = LowsetBone();
        monkeypoint = LowestMonkey();

        com = CenterOfMass;
        comspring.Teleport(com, false);
    }

	int LowsetBone()
	{
		// Heights are in this object's local space. 10000 is only an initial maximum, and index 0
		// is returned when no bone is assigned.
		float miny = 10000;
		int lowbone = 0;
		for (int i = 0; i < _puppet.Bones.Length; i++)
		{
			if (_puppet.Bones[i] != null)
			{
				float y = transform.InverseTransformPoint(_puppet.Bones[i].position).y;
				if (y < miny)
				{
					miny = y;
					lowbone = i;
				} 
			}
		}
		return lowbone;
	}

    int LowestMonkey()
    {
        float miny = 10000;
        int lowbone = 0;
        for (int i = 0; i < MonkeyPoints.Length; i++)
        {
            if (MonkeyPoints[i] != null)
            {
                float y = transform.InverseTransformPoint(MonkeyPoints[i].position).y;
                if (y < miny)
                {
                    miny = y;
                    lowbone = i;
                }
            }
        }
        return lowbone;
    }

    private Transform hip { get { return _puppet.Bones[(int)Limp.Hip]; } }

	public override void Update()
	{
		if (useMaster && master != null)
		{
			Puppet.RetargetSimple(ref _puppet, ref master._puppet);

            if (classicMonkey)
            {
                if (Monkey)
                {
                    // Moves the hip by the anchor's drift. If the anchor is at (1,0,2) but the
                    // stored point is (1,0,1.5), the whole body shifts by (0,0,-0.5).
                    Vector3 shift = monkeyPosition - _puppet.Bones[monkeybone].position;
                    hip.position += shift;

                    if (monkeybone != LowsetBone())
                    {
                        monkeybone = LowsetBone();
                        monkeyPosition = _puppet.Bones[monkeybone].position;

                        // This shift is zero because the new anchor's position was just stored.
                        // Zeroing y afterwards means the next frame brings the new anchor down to
                        // height 0.
                        shift = monkeyPosition - _puppet.Bones[monkeybone].position;
                        monkeyPosition.y = 0;
                        hip.position += shift;
                    }
                }
            }
            else
            {
                // Same pinning as above, but using MonkeyPoints.
                if (Monkey && MonkeyPoints.Length > 0)
                {
                    Vector3 shift = monkeyPosition - MonkeyPoints[monkeypoint].position;
                    hip.position += shift;

                    if (monkeypoint != LowestMonkey())
                    {
                        monkeypoint = LowestMonkey();
                        monkeyPosition = MonkeyPoints[monkeypoint].position;

                        shift = monkeyPosition - MonkeyPoints[monkeypoint].position;
                        monkeyPosition.y = 0;
                        hip.position += shift;
                    }
                }
            }

			// Resyncs the controls with the moved bones.
			_puppet.SnapControl();
        }

		
        
		if (!Jalvorix.KeyState.KeyEdit && Input.GetKeyUp(KeyCode.N))
		{
            // Puts the hip back over the origin horizontally while keeping its height.
            Vector3 pos = hip.position;
            pos.x = 0;
            pos.z = 0;
            hip.position = pos;
            resetMonkey();

			com = CenterOfMass;
		    // Teleports the spring to the new centre of mass.
		    comspring.Teleport(com, false);
		}
	}

    void resetMonkey()
    {
        if (classicMonkey)
        {
            monkeyPosition = _puppet.Bones[monkeybone].position;
        }
        else
        {
            monkeyPosition = MonkeyPoints[monkeypoint].position;
        }
        // The anchor is never stored below height 0.
        monkeyPosition.y = Mathf.Max(0, monkeyPosition.y);

    }
}
