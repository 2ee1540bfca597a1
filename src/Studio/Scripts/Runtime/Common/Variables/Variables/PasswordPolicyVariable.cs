/*
 * Creatable asset that holds a PasswordPolicy value, which auth form validation uses for its
 * rules.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Runtime.Common.Variables.Variables
{
    [CreateAssetMenu(fileName = "PasswordPolicyVariable.Asset", menuName = "Studio/Variables/Password Policy")]
    public class PasswordPolicyVariable : Variable<PasswordPolicy>
    {
    }
}
