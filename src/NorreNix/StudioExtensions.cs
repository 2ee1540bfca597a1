/*
 * File-extension strings, each with its leading dot, kept as constants; the class holds no state.
 * For example, a name plus Recording gives name.srec.
 */
namespace NorreNix
{
    public class StudioExtensions
    {
        public const string Recording = ".srec";
        public const string ProjectsContainer = ".ssproj";
        public const string Profile = ".ssprof";
        public const string ProjectFile = ".ss";
        public const string SmartsuitFirmwareHub = ".sfh";
        public const string SmartsuitFirmwareBootloader = ".sbh";
        public const string SmartsuitFirmwareSensor = ".sfs";
        public const string WifiConfiguration = ".wifi";
    }
}
