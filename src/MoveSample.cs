using UnityEngine;

/// <summary>
/// Sample behaviour that starts an endless iTween ping-pong move as soon as the object starts.
/// </summary>
public class MoveSample : MonoBehaviour
{
   void Start()
   {
      // Flash this object back and forth along the X axis by 2 units, after a 0.1 second delay.
      iTween.MoveBy(gameObject, iTween.Hash("x",2, "easeType", "easeInOutExpo", "loopType", "pingPong", "delay", .1));
   }
}
