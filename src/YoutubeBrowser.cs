/*
 * Builds a grid of YouTube video buttons from a TubeAsset list. Load copies ids, names and info
 * into the videos array. It starts one coroutine per entry to download the thumbnail, and a second
 * one to fetch the title when the name is empty. Each coroutine raises processesStarted and
 * processesEnded. Update waits until both counts match, then clones the prefab for each loaded
 * video that did not fail and wires its button to VideoPanel. It shows a fallback message when the
 * container holds at most one child.
 */
using System.Collections;
using System.Collections.Generic;
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

public class YoutubeBrowser : MonoBehaviour
{
	[System.Serializable]
	public struct youtubevideo
	{
		public string name;
		public string id;
		public string videourl
		{
			get{return videowrap(id);}
		}
		public string thumburl
		{
			get{return imagewrap(id);}
		}
		public Texture2D thumbnail;
		public string info;
		public bool spawned;
		public bool failed;
	}
	public GameObject videoPrefab;
	public GameObject videoContainer;
	public TubeAsset tubeAsset;
	/// <summary>
	/// Update compares these two counts to tell when every download has finished.
	/// </summary>
	private int processesStarted;
	private int processesEnded;
	private bool done;
	public youtubevideo[] videos;
	public GameObject VideoUnAvaliableMsg;

	private static string videowrap(string ytid)
	{
		return "https://www.youtube.com/watch?v="+ytid ;
	}
	
	private static string imagewrap(string ytid, int thumbindex = -1)
	{
		// An id of x with the default index gives .../vi/x/default.jpg, and an index of 2 gives
		// .../vi/x/2.jpg.
		return "https://img.youtube.com/vi/"+ytid+"/"+(thumbindex>=0?thumbindex.ToString():"default")+".jpg" ;
	}

	public static string infowrap(string ytid)
	{
		return "http://youtube.com/get_video_info?video_id=" + ytid; 
	}
	
	
	IEnumerator getImage(int videoindex)
	{
		processesStarted++;
		WWW www = new WWW(videos[videoindex].thumburl);
		yield return www;
		
		// A failed entry is still counted as ended, so Update is not held back, but it is skipped
		// when the grid is built.
		if(www.error!=null)
		{
			Debug.Log(videoindex+" failed"+www.error);
			videos[videoindex].failed = true;
		}
		
		videos[videoindex].thumbnail = www.texture;
		processesEnded++;
	}
	
	
	IEnumerator getInfo(int videoindex)
	{
		processesStarted++;
		WWW www = new WWW(infowrap(videos[videoindex].id));
		yield return www;
		// The raw response is kept, and the name is parsed out of it.
		videos[videoindex].info = www.text;
		videos[videoindex].name= findTitle(www.text);
		processesEnded++;
	}
	
	string findTitle(string crap)
	{
		// The response is read as ampersand-separated key=value pairs.
		var split = crap.Split(new []{"&"},System.StringSplitOptions.RemoveEmptyEntries);
		string error = "";
		foreach (var s in split)
		{
			// The first pair starting with "title" wins. Plus signs become spaces and other
			// escapes are left as they are, so title=My+Clip gives "My Clip".
			if(s.StartsWith("title")) return s.Split('=')[1].Replace('+',' ');
			if(s.StartsWith("reason")) error = s.Split('=')[1].Replace('+',' ');
		}
		// With no title pair, the last reason value found is logged, and the name is left empty.
		Debug.LogError(error);
		return "";
	}

	[ContextMenu("Try Load videos")]
	public void Load()
	{
		// When the list length changes, the array is reallocated, which clears every entry's
		// spawned flag as well.
		if(videos.Length != tubeAsset.list.Length)
			videos = new youtubevideo[tubeAsset.list.Length];
		
		for (int i = 0; i < videos.Length; i++) 
		{
			// Entries that are already spawned are skipped, so loading again does not create
			// duplicate buttons.
			if (!videos[i].spawned)
			{
				videos[i].failed = false;
				videos[i].id = tubeAsset.list[i].id;
				videos[i].name = tubeAsset.list[i].name;
				videos[i].info = tubeAsset.list[i].info;
				
				// A 1x1 placeholder holds the slot until the download replaces it.
				videos[i].thumbnail = new Texture2D(1, 1);
				StartCoroutine("getImage", i);
				if (videos[i].name == "") StartCoroutine("getInfo", i);
			}

		}

		// Clearing done lets Update build the grid again once the new downloads have finished.
		done = false;
	}

	public void PlayVideo(string ytid)
	{
		Debug.Log("Play video "+ytid);
	}
	
	void Start () 
	{
		if (tubeAsset == null)
		{
			this.enabled = false;
			Debug.Log("TubeAsset missing for "+name,this);
			return;
		}

		videoPrefab.SetActive(false);
		Load();
	}

	void Update()
	{
		// Waits until after the fifth frame and until at least one download has started and all of
		// them have ended.
		if (done || Time.frameCount <= 5 || processesStarted <= 0 || processesEnded != processesStarted) return;
		
		for (int i = 0; i < videos.Length; i++)
		{
			if (!videos[i].spawned && !videos[i].failed)
			{
				GameObject clone = Instantiate(videoPrefab, videoContainer.transform);
				var txt = clone.GetComponentInChildrenPerformance<Text>();
				if(txt) txt.text = videos[i].name;
				clone.GetComponentInChildrenPerformance<RawImage>().texture = videos[i].thumbnail;
				var button = clone.GetComponentInChildrenPerformance<Button>();
				// The full watch URL is copied into a local inside the loop, so each button's
				// listener gets its own video.
				var id = videos[i].videourl;
				button.onClick.AddListener(()=>VideoPanel.I.PlayVideo(id));
				clone.SetActive(true);
				videos[i].spawned = true;
			}
			
		}

		done = true;

		// The message shows when the container has one child or none.
		VideoUnAvaliableMsg.SetActive(videoContainer.transform.childCount<=1);
	}

}
