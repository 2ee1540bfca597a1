/*
 * Project row: the base row takes the solution's path and the project's version, and the project's
 * own Guid, name and export folder are copied over.
 */
using NorreNix;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Project row; Name holds the solution path.
    /// </summary>
    public class ProjectDbType : DatabaseType
    {
        public string ProjectName { get; set; }
        public string ExportFolder { get; set; }

        public ProjectDbType() { }

        public ProjectDbType(ProjectFile project, Solution solution) : base(solution.path, project.Version)
        {
            // The Guid is taken from the project, so the row keeps the project's identity.
            Guid = project.Guid;
            ProjectName = project.projectName;
            ExportFolder = project.exportFolder;
        }
    }
}
