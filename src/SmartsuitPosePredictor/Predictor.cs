using System.IO;

namespace SmartsuitPosePredictor
{
    /// <summary>
    /// Readies the pose predictor from a folder that holds its model (finalized_model.sav);
    /// on failure error says why.
    /// </summary>
    public static class Predictor
    {
        public static bool _initialized;
        public static string error = "";

        public static void Initialize(string path)
        {
            _initialized = false;
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                error = "Folder not found: " + path;
                return;
            }
            string model = Path.Combine(path, "finalized_model.sav");
            if (!File.Exists(model))
            {
                error = "finalized_model.sav not found in " + path;
                return;
            }
            error = "";
            _initialized = true;
        }
    }
}
