/*
 * Lets the user open, create or sandbox a project, and is reached through the static I.
 * CreateNewProject resets the NewProjectDropable panel. OpenNewProject then checks the name and
 * scene fields, creates the solution and its first scene folder, and stores the project file with
 * the dropped profiles as its defaults. StartSandbox switches the shared current view and solution
 * to the sandbox. Clicking the background clears the selected project row.
 */
using System.IO;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using NorreNix;
namespace Jalvorix.Smartsuit.Studio{
[StudioGenericComponent]
public class ProjectView : StudioBehavior, IPointerClickHandler
{

   [SerializeField]
   private IntVariable _currentView;

	public SolutionReference currentSolution;
	public ProjectFileReference currentProjectFile;

    public static ProjectView I;

    [HideInInspector]
    public Solution newSolution;

	
	public GameObject		newSolutionPanel;
	public GameObject		newSolutionButton;

	public InputField		newProjectNameField;
	public InputField		newProjectSceneField;
	public Text				errorMsg;
	public GameObject		errorPanel;
	public Outline			errorOutlineProjectName;
	public Outline			errorOutlineSceneName;

	public Canvas canvas;

	public bool ActivePanel
	{
		get
		{
			return gameObject.activeSelf;
		}
	}

	private void Awake()
    {
        I = this;
    }

	protected void Start()
	{
        base.Start();

		// The scene field starts with a default name. The new-project panel, error panel and error
		// outlines start hidden.
		newProjectSceneField.text = "scene-1";

		transform.position = new Vector3(0, 0, 0);

		newSolutionPanel.SetActive(false);
		newSolutionButton.SetActive(true);

		errorPanel.SetActive(false);
		errorOutlineProjectName.enabled = false;
		errorOutlineSceneName.enabled = false;
    }


	public void OnSolutionSelected(Solution solution)
	{
		Hide();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void CreateNewProject()
	{
		// Resetting first clears heads dropped during an earlier attempt.
		newSolutionPanel.GetComponentPerformance<NewProjectDropable>().Reset();
		newSolutionPanel.SetActive(true);
		newSolutionButton.SetActive(false);
	}

	public void RemoveNewProject()
	{
		newSolutionPanel.SetActive(false);
		newSolutionButton.SetActive(true);
	}

	public void HideErrorMessage()
	{
		errorPanel.SetActive(false);
	}
    
	public void OpenNewProject()
	{
		errorOutlineProjectName.enabled = false;
		errorOutlineSceneName.enabled = false;
		errorPanel.SetActive(false);

		// Trimming before the checks means input made only of whitespace counts as missing.
		newProjectNameField.text = newProjectNameField.text.Trim();
		newProjectSceneField.text = newProjectSceneField.text.Trim();

		if (string.IsNullOrEmpty(newProjectNameField.text))
		{
			errorOutlineProjectName.enabled = true;
			Debug.LogError("OpenNewProject: Project name missing.");
			errorMsg.text = "Please define a project name.";
			errorPanel.SetActive(true);
			return;
		}

		if (string.IsNullOrEmpty(newProjectSceneField.text))
		{
			errorOutlineSceneName.enabled = true;
			Debug.LogError("OpenNewProject: Scene name missing.");
			errorMsg.text = "Please define a scene name.";
			errorPanel.SetActive(true);
			return;
		}

		// A name whose folder already exists under the default project path is refused, and the
		// name field is marked.
		if (Directory.Exists(CrossPlatform.Path(SolutionUtils.defaultProjectPath, newProjectNameField.text)))
		{
			Debug.LogError("OpenNewProject:Can't create project. Directory already exists.");
			errorMsg.text = "Can't create project. Directory already exists.";
			errorOutlineProjectName.enabled = true;
			errorPanel.SetActive(true);
			return;
		}

		errorMsg.text = "";

		Debug.Log(SolutionUtils.defaultProjectPath);
		var n = StoreWarehouse.Get<StoreSolution>().CreateSolution(CrossPlatform.Path(SolutionUtils.defaultProjectPath, newProjectNameField.text));
		// The field takes the folder name of the path the store returned, so the stored
		// projectName matches the folder actually created.
		newProjectNameField.text = CrossPlatform.Filename(n.path);
		newSolution = n;

		newSolutionPanel.SetActive(false);
		newSolutionButton.SetActive(true);

		// Creates the first scene folder under the new solution's recordings path.
		Directory.CreateDirectory(CrossPlatform.Path(newSolution.recordingsPath, newProjectSceneField.text));

		currentSolution.Value = newSolution;
		newProjectSceneField.text = "scene-1";
		// The uuids of the dropped heads, in drop order, become the project's default profiles.
		currentProjectFile.Value.defaultProfileNames = newSolutionPanel.GetComponentPerformance<NewProjectDropable>().defaultProfiles;
		currentProjectFile.Value.projectName = newProjectNameField.text;
		Debug.LogWarning("export folder for current project file : " + currentProjectFile.Value.exportFolder);
		StoreWarehouse.Get<StoreSolutionProject>().Store(currentSolution.Value, currentProjectFile.Value);

		// The name field is cleared only after its value has been copied into the project file.
		newProjectNameField.text = "";
	}

    [StudioGenericMethod]
    public void StartSandbox()
    {
       ProjectRow.selectedRow = null;
       //change panel
       _currentView.Value = 1;
       // Setup runs only when switching to the sandbox. A second click while the sandbox is open
       // only changes the header.
       if (currentSolution.Value != Solution.Sandbox)
			 {
							SolutionUtils.InitSolution(Solution.Sandbox);
							currentSolution.Value = Solution.Sandbox;
			 }
			 else // Sandbox was clicked when already opened
			 {
							HeaderPanel.I.ShowProjectOnly();
			 }
    }

		public void OnPointerClick(PointerEventData eventData)
		{
            // Clearing the selection lets profile heads return to full size and be dragged again,
            // since ProfileHead skips drags while a row is selected.
            ProjectRow.selectedRow = null;
		}
}
}
