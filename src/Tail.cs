/*
 * Keeps a LineRenderer trail of maxLength points following trans. Each frame the head takes the
 * current position, every other point shifts one slot back with drift, random jitter and an
 * optional forward push, and then interior points are eased toward their neighbours' midpoint or
 * adjusted when the neighbours crowd. Update also counts in pause the seconds that trans has
 * stayed within minMotion of lastpos.
 */
using UnityEngine;
[RequireComponent(typeof(LineRenderer))]

public class Tail : MonoBehaviour {

// recomended to do something other than copy position but this script is fine for testing
public Transform trans;

public LineRenderer linerenderer;
public Vector3 lastpos = Vector3.zero;
public float minMotion = 0.1f;
public float pause = 0f;
public float motion = 0f;

public int maxLength = 100;
public float smooth = 1;
public Vector3 passive = Vector3.up;
public float randomStrengh = 0.01f;
public float minSegmentDistance = 0.1f;
public float segmentSeperationStrength = 0.1f;
public AnimationCurve pushCurve;
 public float forwardMultiply = 1;
 public bool forwardpush;
 Vector3[] positions;

	void Start() {
		linerenderer = GetComponent<LineRenderer>();
		if (trans == null)
		    trans = this.transform;

		positions = new Vector3[maxLength];
        linerenderer.positionCount = maxLength;
	}
	
    void DoTrail(Vector3 add)
    {
        Vector3[] newpos = new Vector3[maxLength];
        
        newpos[0] = add;
        for (int i =1; i < positions.Length; i++)
        {
            // Point i takes the previous position of point i−1, so the trail scrolls by one slot
            // every frame whether or not trans moves.
            newpos[i] = positions[i - 1] + passive * Time.deltaTime + Random.insideUnitSphere * randomStrengh;
            if (forwardpush)
            {
                // pushCurve is sampled from 0 at the head to 1 at the tail; with 100 points, i=33
                // samples at 0.333.
                newpos[i] = newpos[i] + (trans.forward * pushCurve.Evaluate((1f / (positions.Length - 1) * i ))) * forwardMultiply * Time.deltaTime;
            }
        }

        // The two end points are copied as they are; only the interior points are relaxed below.
        positions[0] = newpos[0];
        positions[maxLength-1] = newpos[maxLength - 1];


	    for (int i = 1; i < newpos.Length-1; i++)
	    {
	        var distance = Vector3.Distance(newpos[i + 1], newpos[i - 1]);
	        var centre = (newpos[i+1] + newpos[i-1])/2;
	        if (distance < minSegmentDistance)
	        {
	            // Because distance is below minSegmentDistance, the factor is negative, so the
	            // offset points from the point back toward the midpoint, plus slight jitter.
	            var separation = ((newpos[i] - centre).normalized * (distance - minSegmentDistance) * segmentSeperationStrength) + Random.onUnitSphere  * 0.01f * segmentSeperationStrength;
	            positions[i] = newpos[i] + separation * ((1f/maxLength) * i) * smooth;
	            
	        }
	        else
	        {
                // The weight grows along the trail. With maxLength 100 and smooth 1, point 50
                // moves halfway to the midpoint; Lerp clamps the weight at 1.
                positions[i] = Vector3.Lerp( newpos[i] , centre , (1f/maxLength  )* i  * smooth );
	        }
	       

	    }
         linerenderer.SetPositions(positions);
    }

	void Update() {
	    if (Vector3.Distance(trans.position, lastpos) > minMotion)
	    {
	        lastpos = trans.position;
	        pause = 0;
	    }
	    else
	    {
	        pause += Time.deltaTime;
	    }
        DoTrail(trans.position);
	}
}
