/*
 * Path helpers for a solution: they resolve a project's export folder, create the solution folder,
 * and give a default projects location under My Documents.
 */
using System;
using System.IO;

using Jalvorix;
using NorreNix;

public static class SolutionUtils
{
    public static string FullExportFolder(this Solution solution, ProjectFile projectFile)
    {
        // if exportFolder starts with a '/' it is relative to the project folder
        if (projectFile.exportFolder.Length > 0 && projectFile.exportFolder[0] == CrossPlatform.pathSeperator)
        {
            // The leading separator is dropped, so a separator followed by exports becomes
            // solution.path joined with exports; an empty exportFolder skips this branch and is
            // returned as it is.
            var exp = projectFile.exportFolder.Substring(1);
            return CrossPlatform.Path(solution.path, exp);
        }
        else
        {
            return projectFile.exportFolder;
        }
    }
    
    public static void InitSolution(Solution solution)
    {
        if (!Directory.Exists(solution.path))
            Directory.CreateDirectory(solution.path);
    }
    
    public static string defaultProjectPath
    {
        get
        {
            return CrossPlatform.Path(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "SmartsuitStudioProjects");
        }
    }
}
