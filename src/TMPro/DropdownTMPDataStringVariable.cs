/*
 * Declares an empty class with no members.
 */
using TMPro;
using UnityEngine;

namespace TMPro
{
    public class DropdownTMPDataStringVariable
    {
    }
}
