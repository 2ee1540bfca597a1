using UnityEngine;

public class UpdateOrientation : MonoBehaviour
{
    public enum Orientation { Right, Left };
 
    public Orientation side;

    //This method is overridden in childs
    public virtual Quaternion GetJointCoordinateSystem()
    {
        // The base returns a default Quaternion with all components zero, which is not the
        // identity rotation.
        return new Quaternion();
    }
}
