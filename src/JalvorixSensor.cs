/*
 * Drives this object from one named sensor on a JalvorixSuit each frame. It eases the rotation
 * toward the sensor's rotation, adds the frame-to-frame change in the sensor's position when that
 * change is small, and snaps back to the start point once it leaves a sphere of radius. When
 * rawBody is set, Update also builds a rotation from the raw accelerometer vector, converts it
 * from NED to Unity axes, optionally applies it to rawBody, and draws the gyro components as debug
 * lines around rawBody. startpos is captured in Start and shared by Update, the zero command and
 * the selection gizmo.
 */
using UnityEngine;

public class JalvorixSensor : MonoBehaviour
{
    [System.NonSerialized]
    JalvorixSuit suit;
    public string suitID = "jalvorix-udoo1";
    public string sensor = "MCU31";
    public float speedScale = 1;
    public Vector3 startpos;
    public Vector3 positionoffset;
    public float radius = 1;
    public float MotionThreshold = 1;
    Vector3 matchSpeed;
    public bool movebody = true;
    public Vector3 move;
    public float size = 1;
    public Transform rawBody;
    public float smooth;
    public bool swap = false;

    void Start() {
        startpos = transform.position;
    }

    void Update() {
        // When smooth is 4, lerpFactor is 0.25, so each frame covers a quarter of the remaining
        // angle. Any smooth at or below 1 gives 1, which jumps straight to the target.
        float lerpFactor = smooth > 1f ? 1f / smooth : 1;

        var rot = 0f;
        if(suit.TryGetRotation(sensor, rot, out Quaternion r)) {
            transform.rotation = Quaternion.Lerp( transform.rotation , r , lerpFactor);


            Vector3 newpos = suit.rotations[sensor].position;
            // positionoffset holds the previous frame's reading, so move is the change since then.
            move = newpos - positionoffset;
            // If MotionThreshold is 1 and the readings go 0 to 0.3, the object moves 0.3. A jump
            // from 0.3 to 5 is not applied, but positionoffset still becomes 5, so the next step
            // is measured from there.
            if(move.magnitude < MotionThreshold) {
                transform.position += move;
            }
            positionoffset = newpos;
            // This check runs after the step, so one frame can end outside radius only for the
            // instant before the reset to startpos.
            if(Vector3.Distance(startpos, transform.position) > radius) {
                transform.position = startpos;
            }
            
            // This return leaves Update, so the raw-vector display is skipped while the rotation
            // and position work above still runs.
            if(rawBody == null) return;
            Vector3 pos = rawBody.transform.position;
            Vector3 mag = suit.getVector(sensor,JalvorixSuit.rawVector.Mag);
            Vector3 accel = suit.getVector(sensor,JalvorixSuit.rawVector.Accel);
            Vector3 gyro = suit.getVector(sensor,JalvorixSuit.rawVector.Gyro);
            
            Vector3 up = new Vector3(0, 0, 1);
            Vector3 right = new Vector3(1, 0, 0);

            mag = mag.normalized;
            accel = -accel.normalized;
            // If mag and accel are parallel, the cross product is zero and normalizing it gives a
            // zero vector, so cross2 is zero as well.
            Vector3 cross = Vector3.Cross(mag, accel).normalized;
            
            Vector3 cross2 = Vector3.Cross(accel, cross).normalized;
            Quaternion fromTo = myFromTo(accel, up);
        
            Vector3 tempMano = rotateVector(fromTo, cross2);

            Quaternion quatMano = new Quaternion(cross2.x, cross2.y, cross2.z, 0);
            // Conjugating a pure quaternion by fromTo rotates cross2, which is the same result
            // rotateVector produced a line earlier.
            Quaternion quatResult = fromTo * quatMano * Quaternion.Inverse(fromTo);

            tempMano = new Vector3(quatResult.x, quatResult.y, quatResult.z);
            Quaternion rotationMano = RotateRotation(myFromTo(tempMano, right), fromTo);

            if(swap)
            {
                Quaternion fromTo2 = myFromTo(cross, right);
                Vector3 tempMano2 = rotateVector(fromTo2, accel);
                rotationMano = RotateRotation(myFromTo(tempMano2, up), fromTo2);
                rotationMano = new Quaternion(0,0,0,1);
            }
            // This assignment replaces every value computed above, so the rotation applied below
            // depends only on the accelerometer direction.
            rotationMano = fromTo;
            
            rotationMano = NED2Unity(rotationMano);
            
            // Set a rotation
            
            if(movebody) rawBody.transform.rotation = Quaternion.Lerp(rawBody.rotation, rotationMano, lerpFactor);
            Vector3 magDir = rawBody.rotation * Vector3.back * size;
            Vector3 accelDir = rawBody.rotation * Vector3.right * size;
            Vector3 gyroDir = rawBody.rotation * Vector3.up * size;
            Vector3 magDirP = rawBody.rotation * Vector3.up;
            Vector3 accelDirP = rawBody.rotation * Vector3.down;
            Vector3 gyroDirP = rawBody.rotation * Vector3.forward;
            
            // The red gyro.x line is drawn twice, mirrored on both sides of rawBody; blue and
            // green each get one.
            Debug.DrawLine(pos + magDir, pos + magDir + magDirP * gyro.x, Color.red);
            Debug.DrawLine(pos - magDir, pos - magDir - magDirP * gyro.x, Color.red);

            Debug.DrawLine(pos + accelDir, pos + accelDir + accelDirP * gyro.y, Color.blue);
            Debug.DrawLine(pos + gyroDir, pos + gyroDir + gyroDirP * gyro.z, Color.green);
        }
    }
    
    /// <summary>
    /// Builds the shortest-arc rotation from v1 to v2. For (1,0,0) to (0,1,0), a is (0,0,1) and w
    /// is 1, so length is √2 and the result is (0,0,0.707,0.707), a 90° turn about z. Dot uses the
    /// vectors unnormalized, which matches the formula only for unit inputs. Opposite vectors make
    /// a and w both zero, and the division then yields NaN.
    /// </summary>
    Quaternion myFromTo(Vector3 v1, Vector3 v2)
    {
        Vector3 a = Vector3.Cross(v1.normalized, v2.normalized);
        float w = Mathf.Sqrt(v1.normalized.sqrMagnitude * v2.normalized.sqrMagnitude) + Vector3.Dot(v1, v2);

        float length = Mathf.Sqrt(a.x * a.x + a.y * a.y + a.z * a.z + w * w);

        return new Quaternion(a.x / length, a.y / length, a.z / length, w / length);
    }

    Vector3 rotateVector(Quaternion q, Vector3 v)
    {   
        Vector3 u = new Vector3(q.x,q.y,q.z); 
        float s = q.w;
        
        // This expands q·v·q⁻¹ for a unit quaternion: 2(u·v)u + (s²−u·u)v + 2s(u×v).
        return u * 2.0f * Vector3.Dot(u, v) + v * (s * s - Vector3.Dot(u, u)) + Vector3.Cross(u,v) * s * 2.0f;
    }

    /// <summary>
    /// Returns the Hamilton product left×right. Unity's == counts near-identity quaternions as
    /// equal, so those arguments return the other one unchanged.
    /// </summary>
    public static Quaternion RotateRotation(Quaternion left, Quaternion right) {
        if (left == Quaternion.identity) {
            return right;
        }
        if (right == Quaternion.identity) {
            return left;
        }

        var x = (left.w * right.x) + (left.x * right.w) + (left.y * right.z) - (left.z * right.y);
        var y = (left.w * right.y) + (left.y * right.w) + (left.z * right.x) - (left.x * right.z);
        var z = (left.w * right.z) + (left.z * right.w) + (left.x * right.y) - (left.y * right.x);
        var w = (left.w * right.w) - (left.x * right.x) - (left.y * right.y) - (left.z * right.z);
        
        return new Quaternion(x,y,z,w);
    }
    
    public static Vector3 NED2Unity(Vector3 vector)
    {
        // Maps (x,y,z) to (−x,−z,y), so for example (1,2,3) becomes (−1,−3,2).
        return new Vector3(-vector.x, -vector.z, vector.y);
    }

    public static Quaternion NED2Unity(Quaternion rotation)
    {
        // Converts a rotation by mapping its forward and up axes separately and rebuilding them
        // with LookRotation.
        return Quaternion.LookRotation(NED2Unity(rotation * Vector3.forward), NED2Unity(rotation * Vector3.up));
    }
    
    [ContextMenu("zero")]
    void zero() {
        transform.position = startpos;
    }

    void OnDrawGizmosSelected() {
        Gizmos.DrawWireSphere(startpos, radius);
    }


}
