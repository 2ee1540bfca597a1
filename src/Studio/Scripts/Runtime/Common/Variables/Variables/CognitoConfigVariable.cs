/*
 * Asset holding three serialized Cognito configurations; Value always returns the one in _prod.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Runtime.Common.Variables.Variables
{
    [CreateAssetMenu(fileName = "CognitoConfigVariable.Asset", menuName = "Studio/Variables/Cognito Config")]
    public class CognitoConfigVariable : ScriptableObject
    {
        /// <summary>
        /// These fields can be edited in the inspector, but Value reads only _prod.
        /// </summary>
        [SerializeField] private CognitoConfig _dev;
        [SerializeField] private CognitoConfig _staging;
        [SerializeField] private CognitoConfig _prod;

        public CognitoConfig Value => _prod;
    }
}
