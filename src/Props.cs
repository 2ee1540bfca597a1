/*
 * Keeps the props attached to five body sockets and shows at most one chosen type per socket.
 * Start maps each socket to the Prop components found under its transform, then hides them all.
 * SetProp and GetProp only work after Start has filled the dictionary.
 */
using System.Collections.Generic;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

public class Props : MonoBehaviour, IPropActivator
{
    public Transform leftHand;
    public Transform rightHand;
    public Transform head;
    public Transform leftFoot;
    public Transform rightFoot;

    void Start()
    {
        InitSocketProps(PropSocket.HEAD, head);
        InitSocketProps(PropSocket.LEFT_HAND, leftHand);
        InitSocketProps(PropSocket.RIGHT_HAND, rightHand);
        InitSocketProps(PropSocket.LEFT_FOOT, leftFoot);
        InitSocketProps(PropSocket.RIGHT_FOOT, rightFoot);

        DisableAllProps();
    }

    private void InitSocketProps(PropSocket socket, Transform trans)
    {
        // An unassigned transform gets an empty array, so later lookups for that socket find
        // nothing instead of failing.
        if (trans)
            socketToProps.Add(socket, trans.GetComponentsInChildrenPerformance<Prop>());
        else
            socketToProps.Add(socket, new Prop[0]);
    }

    private void DisableAllProps()
    {
        foreach (var i in socketToProps)
            foreach (var prop in i.Value)
                prop.gameObject.SetActive(false);
    }

    public void SetProp(PropSocket socket, PropType type)
    {
        // Shows every prop in the socket whose type matches and hides the rest. A type with no
        // match hides the whole socket.
        foreach (var prop in socketToProps[socket])
            prop.gameObject.SetActive(prop.propType == type);
    }

    /// <summary>
    /// Returns the first matching prop's object, whether it is active or not, or null.
    /// </summary>
    public GameObject GetProp(PropSocket socket, PropType type)
    {
        foreach (var prop in socketToProps[socket])
            if (prop.propType == type)
                return prop.gameObject;

        return null;
    }

    Dictionary<PropSocket, Prop[]> socketToProps = new Dictionary<PropSocket, Prop[]>();
}
