/*
 * Builds a random code of maxLetters characters drawn from acceptedCharacters and stores it in a
 * StringVariable rather than a setting.
 */
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class SettingRandomValueVariable : MonoBehaviour
    {
        public StringVariable variable;
        public int maxLetters = 4;
        public string acceptedCharacters = "abcdefghijklmnopqrstuvwxyz0123456789";

        public void Randomize()
        {
            var finalString = "";
            // A maxLetters of zero or less skips the loop and stores an empty string.
            for (int i = 0; i < maxLetters; i++)
            {
                finalString += acceptedCharacters[UnityEngine.Random.Range(0, acceptedCharacters.Length)];
            }
            variable.Value = finalString;
        }
    }
}
