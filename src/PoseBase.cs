/*
 * The base pose layer. It keeps a PoseAsset and a blend weight, and it registers with the
 * PoseManager on the same GameObject in Reset and Start and removes itself on destroy. The manager
 * calls applyPose, which first lets a subclass refresh the blend through UpdateBlend and then
 * blends the asset onto the transforms. Subclasses only override UpdateBlend to pick the weight.
 */
using UnityEngine;

[RequireComponent(typeof(PoseManager))]
public class PoseBase : MonoBehaviour, Ipose
{ 
    public PoseAsset pose;

    public int order;

    protected float blend;

    /// <summary>
    /// These wrap the protected blend field. orderPose is a separate value from the order field,
    /// which is the one PoseManager sorts by.
    /// </summary>
    public float blendPose { get { return blend; } set { blend = value; } } 
    public int orderPose { get; set; }

    // implmeted from base
    public virtual void applyPose(ref Transform[] transforms)
    {
        UpdateBlend();

        // A layer with no asset, or a blend of 0 or less, leaves the transforms untouched.
        if(pose != null && blend > 0)
        {
            pose.setSelection(transforms,blend);
        }
    }

    // updates assigned blend value - here for the basic setting of pose, for over ride and use
    protected virtual void UpdateBlend()
    {
    }

    /// <summary>
    /// Reset runs when the component is added in the editor, so the layer is listed right away.
    /// </summary>
    void Reset()
    {
        addToManager();
    }

    // assure referes to to manager
    void Start()
    {
        addToManager();
    }

    private void OnDestroy()
    {
        removeFromManager();
    }


    private PoseManager poseManager
    {
        get { return GetComponent<PoseManager>(); }
    }

    public virtual void addToManager()
    {
        poseManager.addPoseToMe(this);
    }

    public virtual void removeFromManager()
    {
        poseManager.removeMe(this);
    }
                                                                                                                                    
    public void setOrder(int neworder)
    {
        order = neworder;
        addToManager();
    }
}
