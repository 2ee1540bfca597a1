/*
 * Owns a Puppet built around this transform and, each frame, optionally retargets it from another
 * MonoPuppet before updating it.
 */
using UnityEngine;

public class MonoPuppet : MonoBehaviour
{
    public MonoPuppet master;
    public bool useMaster = false;

    public Puppet _puppet;

    public void setMaster(MonoPuppet puppet)
    {
        this.master = puppet;
        this.useMaster = this.master != null;
        this._puppet.Master = this.master == null;
    }

    private void Awake()
    {
        this._puppet = new Puppet(this.transform);
        this.init();
    }

    public virtual void init()
    {
    }

    public virtual void Update()
    {
        // Retargeting needs both the flag and a live master.
        if (useMaster && this.master != null)
        {
            Puppet.Retarget(ref this._puppet, ref this.master._puppet);
        }
        this._puppet.Update();
    }

    public virtual void LateUpdate()
    {
    }

    public Transform getLimp(Puppet.Limp limp)
    {
        return this._puppet.Bones[(int)limp];
    }

    public Transform getCtrl(Puppet.Handle handle)
    {
        return this._puppet.Controllers[(int)handle];
    }

    private void OnDrawGizmos()
    {
        // Draws each controller as a small sphere with a 0.2-unit line along its forward axis.
        foreach (var control in _puppet.Controllers)
        {
            Vector3 pos = control.position;
            Vector3 dir = control.forward;
            Gizmos.DrawSphere(pos, 0.02f);
            Gizmos.DrawLine(pos, pos + dir * 0.2f);
        }
    }
}
