/*
 * Creatable asset that holds a UserSession as a shared variable.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Runtime.Common.Variables.Variables
{
    [CreateAssetMenu(fileName = "UserSessionVariable.Asset", menuName = "Studio/Variables/User Session")]
    public class UserSessionVariable : Variable<UserSession>
    {
    }
}
