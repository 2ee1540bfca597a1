/*
 * Abstract condition component. Each subclass decides what Pass returns, and
 * StudioObjectVisibility reads that result to show or hide its object.
 */
using NorreNix;

namespace Jalvorix.Smartsuit.Studio
{
    public abstract class CompareState : StudioBehavior
    {
       public abstract bool Pass();
    }
}
