/*
 * String variable for a user role; IsAdminOrOwner matches exactly two role strings, with
 * case-sensitive comparison.
 */
using UnityEngine;

namespace Studio.Scripts.Runtime.Common.Variables.Variables
{
    [CreateAssetMenu(fileName = "CurrentUserRoleVariable.Asset", menuName = "Studio/Variables/Current User Role")]
    public class CurrentUserRoleVariable : Variable<string>
    {
        public bool IsAdminOrOwner => Value == "rmp_owners" || Value == "rmp_billing_admins";
    }
}
