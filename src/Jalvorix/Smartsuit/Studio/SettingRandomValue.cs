/*
 * Writes a random code of maxLetters characters, each drawn independently from acceptedCharacters,
 * into a string setting.
 */
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class SettingRandomValue : StudioBehavior
    {
        public int maxLetters = 4;
        public string acceptedCharacters = "abcdefghijklmnopqrstuvwxyz0123456789";
        public SolutionSettingsManager.Setting setting;

        public void Randomize()
        {
            var finalString = "";
            for (int i = 0; i < maxLetters; i++)
            {
                // The integer Range excludes its top bound, so every index is valid. 36 characters
                // over 4 letters give 1,679,616 possible codes.
                finalString += acceptedCharacters[UnityEngine.Random.Range(0, acceptedCharacters.Length)];
            }
            SetSetting(setting, finalString);
        }
    }
}
