using UnityEngine;
using UnityEngine.UI;

public class WordGame : MonoBehaviour
{
    public TextAsset textasset;
    public string[] words;
    public string currentword;
    public string lasttry;
    public bool gamewon = false;
    public float timefornextgame = 2;
    public bool debuggui = true;
    public int wins = 0;
    public UnityEngine.UI.Text goal;
    public UnityEngine.UI.Text score;
    public ParticleSystem particles;
    public int particlesEmitted = 50;

    // Start is called before the first frame update
    void Start()
    {
        //read word lists from file and store as array
        words = textasset.text.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        // Entries keep any '\r' from the file's line endings.
        NewGame();
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.F5))
        {
            ResetGame();
        }
    }

    public void NewGame()
    {
        //choose random world from array to start game
        gamewon = false;
        string newword = currentword;
        // Draws until the word differs from the last one, so the list needs at least two distinct
        // entries.
        while (newword == currentword)
        {
            newword = words[Mathf.FloorToInt(Random.value * words.Length)];
        }
        currentword = newword;
        UpdateUI();

    }

    public void ResetGame()
    {
        wins = 0;
        gamewon = false;
        // Drops a pending NewGame from WinGame so the reset's word is not replaced a moment later.
        CancelInvoke();
        NewGame();

    }

    public void WinGame()
    {
        wins += 1;
        //when game is won,  start new game after a few seconds with delay
        Invoke("NewGame", timefornextgame);
        lasttry = "";
        // Blocks TryWord until the delayed NewGame clears it, so one win counts once.
        gamewon = true;
        if(particles)
        {
            particles.Emit(particlesEmitted);
        }
        UpdateUI();
        Debug.Log(wins + " wins");
    }

    public void TryWord(string word)
    {
        if (gamewon == true)
        {
            //game is won get out
            return;
        }

        //update last try even if it was a missguess
        lasttry = word; 

            // Both sides trimmed so '\r' or spaces from the file do not cause a miss.
            if (word.Trim() == currentword.Trim())
        {
            //word is correct trows a win
            WinGame();
        }
    }

    private void UpdateUI()
    {
        if (goal == null)
        {
            return;
        }
        goal.text = currentword;

        // Score is only refreshed when goal is also assigned.
        if (score == null)
        {
            return;
        }
        score.text = wins.ToString();

    }

    private void OnGUI()
    {
        if (debuggui == false)
        {
            return;
        }

        //create 400x400 px window for selectiong words
        GUILayout.BeginArea(new Rect(50, 50, 400, 400));

        //update texts based on match/no match
        if (gamewon == true)
        {
            GUILayout.Label("You won, say: Hello world!");
        }
        else if (lasttry == "")
        {
            GUILayout.Label("Select " + currentword + "!");
        }
        else
        {
            GUILayout.Label(lasttry + " is not " + currentword + " please select it!");
        }

        foreach (string word in words)
        {

            //creates buttons for all words in array, if clicked any button checks if correct
            if (GUILayout.Button(word))
            {
                // A click goes through the same check as a live prediction.
                TryWord(word);
            }

        }

        //shows ammount of wins
        GUILayout.Label(wins.ToString());

        GUILayout.EndArea();

    }
}
