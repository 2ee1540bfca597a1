/*
 * Builds the studio scene's project and take wiring for the recording tests without a scene file.
 * Build creates a solution variable that holds a project file variable and wraps each one in a
 * reference. It then creates the meta file, solution and project stores with their binary
 * persistors and hands all three to a StoreWarehouse. ProjectView builds a ProjectView that reads
 * the same two references. Reference points a new reference at a variable by setting its private
 * fields by name.
 */
using System;
using System.Reflection;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Tests.Recording
{
    // What the studio scene wires in the inspector for projects and takes: the shared variables,
    // the stores with their persistors in a StoreWarehouse, and the start screen.
    class RecordingScene
    {
        public SolutionReference Solution;
        public ProjectFileReference Project;

        public static RecordingScene Build()
        {
            var solution = ScriptableObject.CreateInstance<SolutionVariable>();
            // The project file variable hangs off the solution variable, so Project below refers
            // to the same object the solution holds.
            solution.projectFile = ScriptableObject.CreateInstance<ProjectFileVariable>();
            var scene = new RecordingScene
            {
                Solution = Reference<SolutionReference>(solution),
                Project = Reference<ProjectFileReference>(solution.projectFile),
            };
            var metaFiles = ScriptableObject.CreateInstance<StoreRecMetaFile>();
            metaFiles.persistor = ScriptableObject.CreateInstance<SourcePersistorMetaFileBinary>();
            var solutionPersistor = ScriptableObject.CreateInstance<SourcePersistorSolutionBinary>();
            // The solution persistor is handed the meta file store, so that store and its own
            // persistor are created first.
            solutionPersistor.metaFileStore = metaFiles;
            var solutions = ScriptableObject.CreateInstance<StoreSolution>();
            solutions.persistor = solutionPersistor;
            solutions.settings = ScriptableObject.CreateInstance<StudioSettingsVariable>();
            var projects = ScriptableObject.CreateInstance<StoreSolutionProject>();
            projects.persistor = ScriptableObject.CreateInstance<SourcePersistorProjectFileBinary>();

            var warehouse = new GameObject("Stores");
            // The warehouse stays inactive while its stores field is set, so whatever the
            // component runs on activation already sees all three stores.
            warehouse.SetActive(false);
            Scene.Wire(warehouse.AddComponent<StoreWarehouse>(), "stores", new SourceStore[] { metaFiles, solutions, projects });
            warehouse.SetActive(true);
            return scene;
        }

        public static ProjectView ProjectView(RecordingScene scene)
        {
            var go = new GameObject("ProjectView");
            // The view is kept inactive until every field below is wired, for the same reason as
            // the warehouse.
            go.SetActive(false);
            var view = go.AddComponent<ProjectView>();
            var panel = new GameObject("NewProject");
            panel.AddComponent<Outline>();
            panel.AddComponent<NewProjectDropable>();
            view.newSolutionPanel = panel;
            view.newSolutionButton = new GameObject("NewProjectButton");
            view.newProjectNameField = new GameObject("Name").AddComponent<InputField>();
            view.newProjectSceneField = new GameObject("Scene").AddComponent<InputField>();
            view.errorMsg = new GameObject("Error").AddComponent<Text>();
            view.errorPanel = new GameObject("ErrorPanel");
            view.errorOutlineProjectName = new GameObject("NameOutline").AddComponent<Outline>();
            view.errorOutlineSceneName = new GameObject("SceneOutline").AddComponent<Outline>();
            view.currentSolution = scene.Solution;
            view.currentProjectFile = scene.Project;
            // _currentView is not set directly, so it is set by reflection with a fresh
            // IntVariable.
            Scene.Wire(view, "_currentView", ScriptableObject.CreateInstance<IntVariable>());
            go.SetActive(true);
            return view;
        }

        /// <summary>
        /// Sets useConstant to false and variable to the argument, so the reference reads the
        /// variable. Scene.Wire throws MissingFieldException when T lacks either field.
        /// </summary>
        public static T Reference<T>(object variable) where T : new()
        {
            var reference = new T();
            Scene.Wire(reference, "useConstant", false);
            Scene.Wire(reference, "variable", variable);
            return reference;
        }
    }
}
