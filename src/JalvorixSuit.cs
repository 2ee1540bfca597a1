/*
 * Holds per-id data pushed from a sensor suit: orientation histories in rotationBuffer rings,
 * camera poses, colors and one face profile. Each kind is keyed by a string id in a dictionary
 * created by the constructor. The set methods stamp samples with Time.time. The get and TryGet
 * methods return identity, zero or a time of -1 for unknown ids. Raw vectors, positions and
 * velocities live on the rotation buffer, so an id needs a setRotation call before those can be
 * set. positionBuffer is a separate newest-first history of timestamped points.
 */
using UnityEngine;
using System.Collections.Generic;

public class JalvorixSuit  {
	public JalvorixSuit(){
		rotations = new Dictionary<string, rotationBuffer>();
		cameras = new Dictionary<string, cameraBuffer>();
		colors = new Dictionary<string, colorBuffer>();
		face = default(JalvorixFace);
		ipAddress = "";
	}

	// index
	public int count{
		// Counts the ids in all three dictionaries, plus one for the face once its time is
		// positive, which setFace sets from Time.time.
		get{
			int c = rotations.Count + cameras.Count + colors.Count;
			if (face.time > 0) {
				c++;
			}
			return c;
		}
	}

	public int activeRotations{
		get{
			int sum = 0;
			foreach (KeyValuePair<string, rotationBuffer> pair in rotations) {
				// A buffer counts as active while its newest sample is less than one second old.
				// For example, a sample stamped 4.2 still counts at 5.1 but not at 5.2.
				if (Time.time - pair.Value.time < 1) {
					sum++;
				}
			}
			return sum;
		}
	}


	// positional updates

	public void setCamera(string id, Vector3 Tvec, Vector3 Rvec){
		cameraBuffer camera = default (cameraBuffer);
		camera.Tvec = Tvec;
		camera.Rvec = Rvec;
		camera.time = Time.time;
		camera.read = false;
		// The frame counter for an id starts at 0 on the first call and grows by one with each
		// later update.
		if (cameras.ContainsKey (id) ) {
			int lastFrame = cameras [id].frame;
			camera.frame = lastFrame + 1;
			cameras [id] = camera;
		} else {
			cameras.Add (id, camera);
		}
	}

	public cameraBuffer getCamera(string id){
		cameraBuffer camera;
		if (cameras.TryGetValue (id, out camera)) {
			return camera;
		} else {
			camera.time = -1;
			camera.read = true;
			return camera;
		}
	}

	// sensor suit updates

	public bool hasRotationFor(string id){
		return rotations.ContainsKey (id);
	}

	public void setRotation(string id, Quaternion rot){
		// The buffer is created on the first rotation for an id. That makes hasRotationFor and
		// WasEverConnected true, and lets the raw-vector and position setters work for that id.
		if (!rotations.ContainsKey (id)) {
			rotations.Add (id, new rotationBuffer ());
		}
		rotations [id].Add (rot);
	}

	public void setRotation(string id, Quaternion rot, Vector3 accel){
		if (!rotations.ContainsKey (id)) {
			rotations.Add (id, new rotationBuffer ());
		}
		rotations [id].Add (rot, accel);
	}

	/// <summary>
	/// rotations[id] throws KeyNotFoundException if no setRotation call has created a buffer for
	/// id. A rawVector value outside the listed cases is ignored.
	/// </summary>
	public void setVector(string id, rawVector raw, Vector3 vec){
		switch (raw) {
		case rawVector.Accel:
			rotations [id].rawAccel = vec;	
			break;
		case rawVector.Mag:
			rotations [id].rawMag = vec;	
			break;
		case rawVector.Gyro:
			rotations [id].rawGyro = vec;
			break;
		case rawVector.Position:
			rotations [id].position = vec;
			break;
		case rawVector.Velocity:
			rotations [id].velocity = vec;
			break;
		}
	}

	public Vector3 getVector(string id, rawVector raw){
		switch (raw) {
		case rawVector.Accel:
			return rotations [id].rawAccel;
		case rawVector.Mag:
			return rotations [id].rawMag;
		case rawVector.Gyro:
			return rotations [id].rawGyro;
		case rawVector.Position:
			return rotations [id].position;
		case rawVector.Velocity:
			return rotations [id].velocity;
		default:
			return Vector3.zero;
		}
	}



	public void setPosition(string id, Vector3 pos){
		// Like setVector, this needs an existing rotation buffer for id.
		rotations [id].position = pos;
	}

	public void setPosition(string id, Vector3 pos, bool doVelocity){
		rotations [id].position = pos;
	}


	public Vector3 getPosition(string id){
		if (rotations.ContainsKey (id)) {
			return rotations [id].position;
		} else {
			return Vector3.zero;
		}
	}
		

	public Quaternion getRotation(string id){
		if (rotations.ContainsKey (id)) {
			// Latest is the last quaternion passed to setRotation, not an average of the ring.
			return rotations [id].Latest;
		} else {
			return Quaternion.identity;
		}
	}

	public Vector3 getVelocity(string id){
		if (rotations.ContainsKey (id)) {
			return rotations [id].velocity;
		} else {
			return Vector3.zero;
		}
	}

	public bool TryGetVelocity(string id, out Vector3 outVelocity){
		if (rotations.ContainsKey (id)) {
			outVelocity = rotations [id].velocity;
			return true;
		} else {
			outVelocity = Vector3.zero;
			return false;
		}
	}

	public Vector3 getAcceleration(string id){
		if (rotations.ContainsKey (id)) {
			return rotations [id].lastAcceleration;
		} else {
			return Vector3.zero;
		}
	}

	public void resetAllVelocity(){
		// Only velocities are zeroed; positions and rotation histories are kept.
		foreach (KeyValuePair<string, rotationBuffer> pair in rotations) {
			pair.Value.velocity = Vector3.zero;
		}
	}
		

	public bool TryGetRotation(string id, out Quaternion rotation){
		if (rotations.ContainsKey (id)) {
			rotation = rotations [id].Latest;
			return true;
		} else {
			rotation = Quaternion.identity;
			return false;
		}
	}

	public bool TryGetRotation(string id, out Quaternion rotation, int samples){
		if (rotations.ContainsKey (id)) {
			// Averages the newest samples entries of the ring; see sample.
			rotation = rotations [id].sample (samples);
			return true;
		} else {
			rotation = Quaternion.identity;
			return false;
		}
	}

	public bool TryGetRotation(string id, float rewind, out Quaternion rotation){
		if (rotations.ContainsKey (id)) {
			// A rewind of zero or less is an offset from the newest sample's timestamp; a positive
			// value is an absolute time.
			rotation = rotations [id].atTime (rewind);
			return true;
		} else {
			rotation = Quaternion.identity;
			return false;
		}
	}

	public bool WasEverConnected(){

		// Nothing here removes entries from rotations, so this stays true after the first
		// setRotation.
		return rotations.Count > 0;

	}

	// color

	public void setColor(string id, Color color){
		colorBuffer newcolor = default (colorBuffer);
		newcolor.color = color;
		newcolor.time = Time.time;
		// Overwrites any earlier color for the id; no history is kept.
		if (colors.ContainsKey (id)) {
			colors [id] = newcolor;
		} else {
			colors.Add (id, newcolor);
		}
	}

	public colorBuffer getColor(string id){
		colorBuffer color;
		if (colors.TryGetValue (id, out color)) {
			return color;
		} else {
			// A missing id returns fully transparent black with time -1.
			color = default (colorBuffer);
			color.color = new Color (0, 0, 0, 0); // Null color
			color.time = -1;
			return color;
		}
	}


	// Face profile

	public void setFace(JalvorixFace newface){
		
		newface.time = Time.time;
		face = newface;
	}


	/// <summary>
	/// Returns true only if the step from history to the newest rotation stays within cap degrees.
	/// It checks the whole quaternion angle, then the forward, up and left axes turned by that
	/// step. For example, a 10 degree turn about up fails with cap 5. With cap 15 it passes, since
	/// forward and left move 10 degrees and up does not move.
	/// </summary>
	public static bool testRotationBuffer(rotationBuffer buffer, float cap){
		if (Quaternion.Angle (buffer.history, buffer.rotation) > cap) {
			return false;
		}

		Quaternion deltaRotation = Quaternion.Inverse (buffer.history) * buffer.rotation;

		Vector3 forward = deltaRotation * Vector3.forward;
		if (Vector3.Angle (Vector3.forward, forward) > cap) {
			return false;
		}

		Vector3 up = deltaRotation * Vector3.up;
		if (Vector3.Angle (Vector3.up, up) > cap) {
			return false;
		}

		Vector3 left = deltaRotation * Vector3.left;
		if (Vector3.Angle (Vector3.left, left) > cap) {
			return false;
		}

		return true;

	}
		
	public Dictionary<string, rotationBuffer> rotations;
	public Dictionary<string, cameraBuffer> cameras;
	public Dictionary<string, colorBuffer> colors;
	public JalvorixFace face;
	public string ipAddress;
	public string notes;


	/// <summary>
	/// A fixed ring of 15 rotationState entries in which lastwrite indexes the newest. Relative
	/// reads go through slot, and Latest is kept apart from the ring.
	/// </summary>
	public class rotationBuffer{
		public Vector3 velocity;
		public Vector3 rawAccel;
		public Vector3 rawMag;
		public Vector3 rawGyro;
		public Vector3 position;
		Quaternion latestRotation;
		public rotationState[] rotations;
		public int lastwrite;
		public int errors;


		/// <summary>
		/// Turns an offset from lastwrite into an index, wrapping once. With lastwrite 2, slot(-5)
		/// gives -3 + 15 = 12. An n above the length becomes -Length, which maps back to lastwrite.
		/// </summary>
		internal int slot(int n){
			if (n > rotations.Length) {
				n = - rotations.Length;
			}
			int newslot = lastwrite + n; 
			if (newslot < 0) {
				newslot += rotations.Length;
			}
			if (newslot > rotations.Length - 1) {
				newslot -= rotations.Length;
			}
			return newslot;
		}
		/// <summary>
		/// Takes an absolute index and wraps it into 0..cap-1 with Mathf.Repeat, negatives
		/// included. For example, slot(-1, 15) is 14 and slot(15, 15) is 0.
		/// </summary>
		internal int slot(int n, int cap){
			float wrap = Mathf.Repeat (n, cap);
			return Mathf.FloorToInt (wrap);
		}

		public rotationBuffer(){
			rotations = new rotationState[15];
			lastwrite = 0;
			errors = 0;
		}

		public Vector3 lastAcceleration{
			get{
				// Reads the entry one slot before the newest, which is the acceleration stored by
				// the Add before the latest one.
				return rotations [slot (lastwrite - 1, rotations.Length)].acceleration;
			}
		}

		public Quaternion Latest{
			get{
				return latestRotation;
			}
		}

		public Quaternion LastinBuffer{
			get{
				// The slot after lastwrite holds the oldest entry once the ring has wrapped, and
				// it is the next one Add overwrites.
				return rotations [slot (lastwrite + 1, rotations.Length)].rotation;
			}
		}

		public void Add(Quaternion addRotation, float stamp = -1){

			// lastwrite advances before the write, so the newest entry is always at lastwrite. A
			// negative stamp, the default, means Time.time.
			int write = slot (lastwrite +1, rotations.Length);
			if (stamp < 0) stamp = Time.time;
			rotations [write].rotation = addRotation;
			rotations [write].time = stamp;
			lastwrite = write;
			Filter (3);
			latestRotation = addRotation;
		}

		public void Add(Quaternion addRotation, Vector3 addaccel, float stamp = -1){

			// Same write as the other overload, but it also stores acceleration and does not call
			// Filter.
			int write = slot (lastwrite + 1, rotations.Length);
			if (stamp < 0) stamp = Time.time;
			rotations [write].rotation = addRotation;
			rotations [write].time = stamp;
			rotations [write].acceleration = addaccel;
			lastwrite = write;
			latestRotation = addRotation;
		}

		public Quaternion atTime(float rewind){
			// Walks back from the entry before the newest, since i starts at 1, over 13 older
			// entries. It returns the first whose time is at or before the target. For example,
			// newest 10.0 and rewind -0.25 give a target of 9.75. If none qualifies, it returns
			// the oldest entry.
			float latestTime = rotations [lastwrite].time;
			float time = rewind <= 0 ? latestTime + rewind : rewind;
			for (int i = 1; i < rotations.Length-1; i++) {
				if (rotations [slot (-i)].time <= time) {
					return rotations [slot (-i)].rotation;
				}
			}
			return LastinBuffer;
		}


		public Quaternion atTime(int rewind){
			if (rewind < 0) {
				// A negative rewind reads the absolute slot lastwrite + rewind, wrapped. For
				// example, lastwrite 1 and rewind -3 give slot 13.
				return rotations [slot (lastwrite + rewind, rotations.Length)].rotation;
			}
			return Latest;
		}

		public void Filter(int range){
		}



		// https://forum.unity.com/threads/average-quaternions.86898/
		public Quaternion sample(int samplecount){
			// Sums the forward and up vectors of the newest samplecount entries, with i = 0 being
			// the newest, and builds one look rotation from the sums.
			Vector3 lookSum = Vector3.zero;
			Vector3 upSum = Vector3.zero;
			for (int i = 0; i < samplecount; i++) {
				Quaternion read = rotations [slot (-i)].rotation;
				lookSum += read * Vector3.forward;
				upSum += read * Vector3.up;
			}
			return Quaternion.LookRotation (lookSum, upSum);


		}

		/// <summary>
		/// Picks the entry closest in angle to target among the newest 14, ignoring any 90 degrees
		/// or more away, and returns how many seconds older it is than the newest. For example,
		/// newest 5.0 and a match at 4.6 give 0.4; with no match the result is 0.
		/// </summary>
		public float bestMatch(Quaternion target){
			float closest = 90;
			int slot = lastwrite;
			for (int i = 0; i < rotations.Length -1; i++) {
				int read = this.slot (-i);
				float err = Quaternion.Angle (target, rotations [read].rotation);
				if (err < closest) {
					closest = err;
					slot = read;
				}
			}
			return time - rotations [slot].time;

		}

		public float time{
			get{
				return rotations [lastwrite].time;
			}
		}

		public Quaternion rotation{
			get{
				return Latest;
			}
		}



		/// <summary>
		/// The entry just before the newest, which testRotationBuffer uses as the previous
		/// orientation.
		/// </summary>
		public Quaternion history{
			get{
				return rotations [slot(-1)].rotation;
			}
		}

	}

	/// <summary>
	/// Stores positions newest first, with w holding Time.time. Add shifts every entry one place
	/// toward the end and drops the oldest.
	/// </summary>
	public class positionBuffer{
		Vector4[] positions;
	

		public positionBuffer(){
			positions = new Vector4[100];
		}

		public positionBuffer(int size){
			positions = new Vector4[size];
		}

		public void Add(Vector3 newPosition){
			for (int i = positions.Length - 1; i > 0; i--) {
				positions [i] = positions [i - 1];
			}
			Vector4 add = (Vector4)newPosition;
			add.w = Time.time;
			positions [0] = add;
		}

		public int getSize(){
			return positions.Length;
		}

		public Vector3[] getPositions(){
			Vector3[] ret = new Vector3[positions.Length];
			for (int i = 0; i < positions.Length; i++) {
				ret [i] = (Vector3)positions [i];
			}
			return ret;
		}

		public void DrawPositions(Color color){
			for (int i = 0; i < positions.Length -1; i++) {
				Debug.DrawLine ((Vector3)positions[i], (Vector3)positions[i + 1], color);
			}
		}

		/// <summary>
		/// First is the oldest slot, at the end of the array; Last is the newest, at index 0.
		/// </summary>
		public Vector3 First{
			get{
				return (Vector3)positions [positions.Length - 1];
			}
		}

		public Vector3 Last{
			get{
				return (Vector3)positions [0];
			}
		}

		public Vector3 Sample(int range){
			// Clamping means zero or a negative range averages only the newest, while an oversized
			// range averages every slot, unfilled zero slots included.
			range = Mathf.Clamp (range, 1, positions.Length);
			Vector3 final = Vector3.zero;
			for (int i = 0; i < range; i++) {
				final += (Vector3)positions [i];
			}
			return final / range;
		}

		public Vector3 atTime(float rewind){
			// Returns the newest position stamped strictly before Time.time + rewind, or the
			// oldest slot if none is.
			if (rewind < 0) {
				float latestTime = Time.time + rewind;
				for (int i = 0; i < positions.Length; i++) {
					if (positions [i].w < latestTime) {
						return (Vector3)positions [i];
					}
				}
				return (Vector3)positions [positions.Length - 1];
			}
			return Last;
		}

	}

	public enum rawVector {Accel, Mag, Gyro, Velocity, Position};
	public struct rotationState{
		public Quaternion rotation;
		public Vector3 acceleration;
		public float time;
	}
	public struct cameraBuffer{
		public Vector3 Tvec;
		public Vector3 Rvec;
		public float time;
		public bool read;
		public int frame;
	}
	public struct colorBuffer{
		public Color color;
		public float time;
	}


}
