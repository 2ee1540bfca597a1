/*
 * Turns a palette's "held by a picker" state into button events. Each frame Update compares that
 * state with the previous frame's. It then calls at most one of ButtonPressed, ButtonReleased or
 * ButtonDown, which subclasses override.
 */
using static Puppet;
using UnityEngine;
public class ColorButton : Colorpalette
{
    //things that happen if pressed
    bool _buttondown = false;
    bool _buttonPressed = false;
    bool _buttonReleased = false;

    public virtual void ButtonDown()
    {
    }
    public virtual void ButtonPressed()
    {
        Debug.Log("button " + name + " pressed");
    }
    public virtual void ButtonReleased()
    {
        Debug.Log("button " + name + " released");
    }

    private void Update()
    {
        if(attached && picker != null)
        {
            // _buttondown still holds last frame's value here, so Pressed is true only on the
            // first held frame; the order of these three assignments matters.
            _buttonPressed = !_buttondown;
            _buttondown = true;
            _buttonReleased = false;
        }
        else
        {
            // Released is true only on the first frame after holding ends, for the same reason.
            _buttonReleased = _buttondown;
            _buttondown = false;
            _buttonPressed = false;
        }

        if (_buttonPressed)
        {
            ButtonPressed();
        }
        else if (_buttonReleased)
        {
            ButtonReleased();
        }
        else if (_buttondown)
        {
            ButtonDown();
        }
    }
}
