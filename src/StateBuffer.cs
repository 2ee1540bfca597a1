using UnityEngine;

/**
 * @brief Implements buffered position and rotation states for use in batch pose calculations.
 */
public class StateBuffer{

	/** Timestamp and state for a tracker */
	internal struct State{
		internal double timestamp;
		internal Vector3 pos;
		internal Quaternion rot;
	}

	/** Buffer for tracker positions and rotations */
	State[]			m_BufferedState;

	/** Counter for used buffers */
	int				m_TimestampCount;

	/** Constructor */
	public StateBuffer(){
		// Fixed buffer of 20 states with the newest at index 0; older entries drop off the end.
		m_BufferedState	= new State[20];
		m_TimestampCount = 0;
	}

	/** Constructor delegate */
	public static StateBuffer[] Count(int n){
		StateBuffer[] array = new StateBuffer[Mathf.Max(0, n)];
		for(int i = 0; i < array.Length; ++i){
			array [i] = new StateBuffer ();
		}
		return array;
	}

	/**
	 * @brief Buffers a set of position and rotation values
	 * @param timestamp: System time co-registered with the poses
	 * @param pos: Position data
	 * @param rot: Rotation data
	 */
	public void addState(double timestamp, Vector3 pos, Quaternion rot){

		for(int i = m_BufferedState.Length-1; i >= 1; --i){
			m_BufferedState[i] = m_BufferedState[i-1];
		}

		State	state;
		state.timestamp = timestamp;	
		state.pos		= pos;			
		state.rot		= rot;
		m_BufferedState[0]	= state;

		// The count saturates at the buffer length; only used entries are checked for descending
		// timestamps.
		m_TimestampCount = Mathf.Min(m_TimestampCount + 1, m_BufferedState.Length);
		for(int i = 0; i < m_TimestampCount-1; ++i){
			if(m_BufferedState[i].timestamp < m_BufferedState[i+1].timestamp){
				Debug.Log("State inconsistent");
			}
		}
	}

	/**
	 * @brief Applies buffered states to a Transform based on provided interpolation time.
	 * @param interpolationTime: System time
	 * @param tr: Transform
	 * @param local: flag for local or world orientation
	 */
	public void setBufferedState(double interpolationTime, Transform tr, bool local = false){

		//Find state to interpolate towards or if before all presently buffered states, 
		if(m_BufferedState[0].timestamp > interpolationTime){
			for(int i = 0; i < m_TimestampCount; ++i){

				// Picks the first state at or before the time; if none, it clamps to the oldest
				// used entry.
				if(m_BufferedState[i].timestamp <= interpolationTime || i == m_TimestampCount-1){

					State fromState = m_BufferedState [Mathf.Max (i - 1, 0)];
					State toState = m_BufferedState[i];

					// States lie newest first, so from is newer and length is positive. A gap
					// under 0.0001 leaves t at 0 and snaps to toState.
					double length = fromState.timestamp - toState.timestamp;
					float t = 0.0F;

					if(length > 0.0001){
						// t is the fraction from the older state toward the newer one; stamps 1.0
						// and 1.1 with time 1.05 give t = 0.5.
						t = (float)((interpolationTime - toState.timestamp) / (length));
					}

					if(local){
						tr.localPosition	= Vector3.Lerp	(toState.pos, fromState.pos, t);
						tr.localRotation	= Quaternion.Slerp	(toState.rot, fromState.rot, t);
						return;
					}

					tr.position			= Vector3.Lerp	(toState.pos, fromState.pos, t);
					tr.rotation			= Quaternion.Slerp	(toState.rot, fromState.rot, t);

					return;
				}
			}
			return;
		}
		//fallback
		State buffered	= m_BufferedState[0];
		if(local){
			tr.localPosition	= buffered.pos;
			tr.localRotation	= buffered.rot;
			return;
		}

		tr.position			= buffered.pos;
		tr.rotation			= buffered.rot;

	}

	/**
	 * @brief Applies buffered states to an array of transforms based on provided interpolation time.
	 * @param interpolationTime: System time
	 * @param trs: Array of Transforms
	 * @param buffers: Referenced array of StateBuffer objects - size is interpolated to match the Transforms array.
	 * @param local: flag for local or world orientation 
	 */
	public static void setBufferedStates(double interpolationTime, Transform[] trs, ref StateBuffer[] buffers, bool local = false){
		if(trs.Length == buffers.Length){
			for (int i = 0; i < trs.Length; ++i) {
				if(trs[i] != null){
					buffers [i].setBufferedState (interpolationTime, trs [i], local);
				}
			}
		}else{
			// If the lengths differ, the array is rebuilt with empty buffers and nothing is
			// applied this call.
			buffers = Count (trs.Length);
		}
	}

}
