/*
 * Reads webcam frames, marks pixels whose green channel dominates, optionally bridges short gaps
 * and erodes specks, then flood-fills the marks into blobs and records each large blob's centroid.
 * Start allocates the pixels, Mark and fills buffers at camWidth by camHeight, and every later
 * index assumes those sizes. Blobs are painted into fills, which is uploaded to a texture on this
 * object's mesh, while centroids become view directions in Vectors, debug lines and DemoFig
 * positions. The display mesh is reshaped each frame from FOV, aspect and Scale, either as a quad
 * or by warping a saved plane.
 */
using UnityEngine;

public class webcamtex : MonoBehaviour {

	WebCamTexture webbie;
	Texture2D filled;

	// input parameters
	public bool See = true;
	public bool drawLines = true;
	public bool Despecle;
	public bool GapFill;
	public int maxfill = 1000;
	public int mindot = 10;
	public int leap = 3;
	public bool fillGray = true;
	public float Distortion;
	bool usingsimplemesh;
	Vector3[] planeVertices;

	public int camWidth = 640;
	public int camHeight = 480;
	public int camFPS = 30;
	/// <summary>
	/// MINGREEN is on a 0–255 scale, compared against a green value in 0..1 multiplied back by
	/// nothing, hence the division by 255 in Update.
	/// </summary>
	public float MINGREEN = 0;
	public int fillGrid = 1;
	public float FOV = 75;
	public float GreenOverRed = 1.01f;

	// output parameters
	public Vector3[] Points=new Vector3[2];
	/// <summary>
	/// Points keeps each centroid centered on the image in -0.5..0.5, with the blob's pixel count
	/// as z; points keeps it in 0..1 of the image size.
	/// </summary>
	public Vector2[] points=new Vector2[2];
	public Vector3[] Vectors=new Vector3[2];

	public float Scale=10;
	public float aspect=0.75f;
	// internals
	bool togglecamera=false;
	public int camid=0;
	int cCycle;
	public bool imagefill;
	Color[] ColorCycle= new Color[]{Color.yellow,Color.blue,Color.cyan,Color.yellow,Color.red};
	/// <summary>
	/// Holds the blob count of the last processed frame, which also sizes the next frame's output
	/// arrays.
	/// </summary>
	int tracknum=0;
	public Transform[] DemoFig;
	public float number;
	Color32[] pixels;
	Color32[] fills;
	/// <summary>
	/// Pixel index 0 doubles as the off-image value returned by the coord helpers, so reads of
	/// Mark[0] stand in for neighbours outside the image.
	/// </summary>
	bool[] Mark;

	void Start () {
		for (int i=0; i<WebCamTexture.devices.Length; i++) {
			print (i + ":" + WebCamTexture.devices [i].name);
		}
		// Needs at least camid+1 devices.
		webbie = new WebCamTexture (WebCamTexture.devices [camid].name, camWidth, camHeight, camFPS);
		filled = new Texture2D (camWidth, camHeight);
		pixels = new Color32[camWidth * camHeight];
		Mark = new bool[camWidth * camHeight];
		fills = new Color32[camWidth * camHeight];

		GetComponent<Renderer>().material.SetTexture ("_MainTex", filled);
		GetComponent<Renderer>().material.mainTexture.anisoLevel = 1; 
		webbie.Play ();
		MeshFilter mf= transform.GetComponent<MeshFilter> ();
		Mesh m= new Mesh();
		// h and w are half-extents of the image plane at distance 1; FOV 75 gives h of about
		// 0.767.
		float h = Mathf.Tan(FOV / 2 * Mathf.Deg2Rad);
		float w = h * aspect;
		float z = 1.0f;

		if (!mf.sharedMesh) {
			m.name = "webcam";
			m.vertices = new Vector3[4] {new Vector3 (h, w, z), new Vector3 (h, -w, z), new Vector3 (-h, w, z), new Vector3 (-h, -w, z)};
			m.triangles = new int[] {0, 1, 2, 1, 3, 2};
			m.uv = new Vector2[] { new Vector2 (1,1), new Vector2 (1,0), new Vector2 (0, 1), new Vector2 (0, 0)};
			m.RecalculateNormals ();
			mf.mesh = m;
			usingsimplemesh = true;
		} else {
			// These undeformed vertices are what DistortMesh warps every frame.
			planeVertices = mf.mesh.vertices; //we save the mesh deformations for future updates
			usingsimplemesh = false;
		}
			
		GetComponent<Renderer> ().enabled = true;
	}

	/// <summary>
	/// Returns the flat index camWidth*y+x, or 0 off the image; with camWidth 640, (5,2) gives
	/// 1285.
	/// </summary>
	int coord(int Xx, int Yy){
		if (Xx >= 0 && Xx < camWidth && Yy >= 0 && Yy < camHeight) {
			return camWidth * Yy + Xx;
		}
		return 0;
	}
	int coord2(Vector2 vec){
		int Xx = (int)vec.x;
		int Yy = (int)vec.y;
		if (Xx >= 0 && Xx < camWidth && Yy >= 0 && Yy < camHeight) {
			return camWidth * Yy + Xx;
		}
		return 0;
	}
	/// <summary>
	/// In a 640-wide image, shifting 639 right by 1 leaves the image and yields 0.
	/// </summary>
	int coordN(int pixel, int Xadd,int Yadd){
		int Yy = Mathf.FloorToInt (pixel/camWidth);
		int Xx = pixel - camWidth * Yy;
		Yy += Yadd;
		Xx += Xadd;
		if (Xx >= 0 && Xx < camWidth && Yy >= 0 && Yy < camHeight) {
			return camWidth * Yy + Xx;
		}
		return 0;
	}

	/// <summary>
	/// Scales p by 1+k|p|: p (0.3,0.4) with k 0.2 gives factor 1.1 and (0.33,0.44).
	/// </summary>
	Vector2 BarrelDistort(Vector2 p,  float k){
		return p * (1 + k * p.magnitude);
	}

	// an optional deformation of the image plane to create this projection
	void DistortMesh(MeshFilter filter) {
		float h = Mathf.Tan(FOV / 2 * Mathf.Deg2Rad);
		float w = h * (1 / aspect);;
		float z = 1.0f;
		Mesh m = filter.mesh;
		Vector3[] vertices = m.vertices;
		for (int i = 0; i < planeVertices.Length; i++) {
			// Dividing by 5 maps a ±5 vertex range to ±1 before scaling by the half-extents; the
			// plane's x and z become image x and y.
			Vector2 dv = BarrelDistort (new Vector2 (planeVertices[i].x / 5 * -w, planeVertices[i].z / 5 * -h), Distortion);

			vertices[i] = new Vector3(dv.x,dv.y,z)* Scale;
		}
		m.vertices = vertices;
		m.RecalculateBounds();
		m.bounds.Encapsulate (transform.position);
		m.RecalculateNormals ();
	}
	Vector2 coordV(int pixel){
		int Yy = Mathf.FloorToInt (pixel/camWidth);
		int Xx = pixel - camWidth * Yy;
		if (Xx >= 0 && Xx < camWidth && Yy >= 0 && Yy < camHeight) {
			return new Vector2 (Xx, Yy);
		}
		return Vector2.one;
	}

	// Update is called once per frame
	void Update () {
		// Unity's bool conversion disables this component when webbie is null or destroyed.
		this.enabled = webbie;
		fillGrid = Mathf.Clamp (fillGrid, 1, 10);
		if (togglecamera) {
			webbie.Stop ();
			if (camid == 0) {
				camid = 1;
			} else {
				camid = 0;
			}
			webbie = new WebCamTexture (WebCamTexture.devices [camid].name, camWidth, camHeight, camFPS);
			if (WebCamTexture.devices [camid].name == "Camera 0") {
				transform.localEulerAngles.Set (180, 90, -90);
			} else {
				transform.localEulerAngles.Set (0, 90, -90);
			}
			webbie.Play ();
			togglecamera = false;
		}
		// Without a new camera frame, the previous fills and outputs are reused.
		if (webbie.didUpdateThisFrame) {
		
			webbie.GetPixels32(pixels);
			fills = new Color32[camWidth * camHeight];
			Mark =  new bool[camWidth * camHeight];
			for (int i = 0; i < camWidth * camHeight; i++) {
				Color col = pixels [i];
				// Example with GreenOverRed 1.01: RGB 100,150,90 is marked, since 150 exceeds 101
				// and 90.9.
				Mark[i] = col.g > MINGREEN / 255 && col.g > col.r * GreenOverRed && col.g > col.b * GreenOverRed;
			}
			if (imagefill) {
				// fills then shares the pixels array, so blobs are painted over the camera image.
				fills = pixels; // update texture with the original image
			}
			if (GapFill) {
				// Works on flat indices: with leap 3 and marks at i and i+3 but not between, i+1
				// and i+2 become marked; setting count past leap ends the search.
				for (int i = 0; i < camWidth * camHeight- leap; i++){
				if (Mark [i]) {
					if (!Mark [i + 1]) {
								int count = 0;
								while (count < leap) {
							count++;
							if (Mark [i + count]) {
										for (int k = 0; k < count; k++) {
											Mark [i + k] = true;
										}
										count = camWidth;
									}
								}
						}
					}
				if (Mark [i]) {
					if (!Mark [coordN (i, 0, 1)]) {
						int count = 0;
						while (count < leap) {
							count++;
							if (Mark [coordN (i, 0, count)]) {
								for (int k = 0; k < count; k++) {
									Mark [coordN (i, 0, k)] = true;
								}
								count = camHeight;
							}
						}
					}
						}
					}
				}
			if (Despecle) {
				bool[] paint =new bool[Mark.Length];
				for (int i = 0; i < camWidth * camHeight; i++) {
					// A pixel survives only if it and all four neighbours are marked, which
					// removes specks and blob borders.
					if (Mark [i] && Mark [coordN (i, 1, 0)] && Mark [coordN (i, -1, 0)] && Mark [coordN (i, 0, 1)] && Mark [coordN (i, 0, -1)] ) {
						paint[i] =true;
						}
					}       
				Mark = paint;
			}

			number = tracknum;
			// Arrays take the previous frame's count, so only that many centroids are stored this
			// frame; the tracknum check keeps extra blobs out.
			Points =new Vector3[tracknum];
			points =new Vector2[tracknum];
			Vectors=new Vector3[tracknum];

			tracknum = 0;

			for (int i = 0; i < camWidth; i+= fillGrid) {
				for (int j = 0; j < camHeight; j+= fillGrid) {

					if (Mark [coord (i, j)] && Mark [coord (i + 1, j)] && Mark [coord (i, j + 1)] && Mark [coord (i + 1, j + 1)]) {

						// filler is a breadth-first queue: count reads, fcount writes, and a pixel
						// is unmarked as it is queued so it is never added twice.
						int[] filler = new int[maxfill];
						int count = 0;
						int fcount = 1;
						filler [0] = coord (i, j);
						for(; count < filler.Length && fcount < maxfill; count++) {
							
							Mark [filler [count]] = false; 
							// Unwritten queue slots hold 0, so running past the queued pixels hits
							// this value and ends the fill.
							if (filler [count] == 0) {
								break;
							}
							if (Mark [coordN (filler [count], 1, 0)] && fcount<maxfill) {
								filler [fcount] = coordN (filler [count], 1, 0);
								Mark [filler [fcount]] = false;
								fcount++;
							}
							if (Mark [coordN (filler [count], -1, 0)] && fcount<maxfill) {
								filler [fcount] = coordN (filler [count], -1, 0);
								Mark [filler [fcount]] = false;
								fcount++;
							}
							if (Mark [coordN (filler [count], 0, 1)] && fcount<maxfill) {
								filler [fcount] = coordN (filler [count], 0, 1);
								Mark [filler [fcount]] = false;
								fcount++;
							}
							if (Mark [coordN (filler [count], 0, -1)] && fcount<maxfill) {
								filler [fcount] = coordN (filler [count], 0, -1);
								Mark [filler [fcount]] = false;
								fcount++;
							}  
						}
					// A blob averaging x 480 in a 640-wide image gives Points x (480-320)/640 =
					// 0.25 and points x 0.75.
					if (fcount > mindot ) {
							Vector2 positionAvg = Vector2.zero;
							for (int l = 0; l < fcount; l++) {
								positionAvg += coordV (filler [l]);
								fills [filler [l]] = ColorCycle [cCycle];
							}
						cCycle++;
						if (cCycle > ColorCycle.Length - 1) {
							cCycle = 0;
						}
							positionAvg /= fcount;
							Color col = Color.white;
							fills [coord2 (positionAvg)] = col;
							fills [coordN(coord2 (positionAvg),1,0)] = col;
							fills [coordN(coord2 (positionAvg),-1,0)] = col;
							fills [coordN(coord2 (positionAvg),0,1)] = col;
							fills [coordN(coord2 (positionAvg),0,-1)] = col;
							//if we are in a designated section we will render a position
							if (tracknum < Points.Length) {
								Points [tracknum] = new Vector3 ((positionAvg.x-camWidth/2f) / camWidth,
								(positionAvg.y-camHeight/2f) / camHeight, fcount);
								points [tracknum] = new Vector2 (positionAvg.x / camWidth,
									positionAvg.y / camHeight);
							}
							tracknum++;
							
						} else {
						    //gray out the area that has been visited so we don't find it in again
							if (fillGray) {
								for (int l = 0; l < fcount; l++) {
									fills [filler [l]] = Color.gray;
								}
							}

						}
					}
				}
			}
			// Restarting the cycle gives the first blob of each frame the same colour.
			cCycle = 0;
		}
		if (See) {
			filled.SetPixels32 (fills);
			filled.Apply ();
			GetComponent<Renderer> ().enabled = true;
		
	
		} else {
			GetComponent<Renderer> ().enabled = false;
		}
		for (int i=0; i < Points.Length; i++) {
			if (i <= tracknum-1) {
				// Centroids times 2 span -1..1 and, scaled by the half-extents, land on the image
				// plane at z 1; with FOV 75 and aspect 0.75, x 0.25 becomes about 0.51.
				float h = Mathf.Tan (FOV / 2 * Mathf.Deg2Rad);
				float w = h * (1 / aspect);
				Vector3 pos = new Vector3 (Points [i].x * w, Points [i].y * h, 0) *2;
				pos = BarrelDistort(pos, Distortion);
				Vectors [i] = pos + Vector3.forward;
				if (drawLines) {
					Debug.DrawLine (transform.position, transform.position + transform.forward + transform.rotation * pos);
				}

				if (i < DemoFig.Length && DemoFig [i] != null) {
					Transform target = DemoFig [i];
					target.position = BarrelDistort (Points [i], Distortion);
					target.position = new Vector3 (target.position.x * Scale, target.position.y * Scale * aspect, -0.2f);
				}
			} 
		}

		// Clamping keeps tan(FOV/2) finite and positive.
		FOV = Mathf.Clamp (FOV, 10, 170);
		if (See) {
			
			// The quad corners use the same half-extents as the tracking rays; return skips
			// DistortMesh.
			if (usingsimplemesh) {
					Mesh mesh = transform.GetComponent<MeshFilter> ().mesh;
				float h = Mathf.Tan (FOV / 2 * Mathf.Deg2Rad);
					float w = h * (1 / aspect);
					float z = 1.0f;
					mesh.vertices = new Vector3[4] {
						new Vector3 (w, h, z) * Scale,
						new Vector3 (w, -h, z) * Scale,
						new Vector3 (-w, h, z) * Scale,
						new Vector3 (-w, -h, z) * Scale};
					return;
				}
				DistortMesh (transform.GetComponent<MeshFilter> ());
			}
		}

	// helpful variables
	public Color color { get { return ColorCycle[camid]; } }


	/// <summary>
	/// The colour is ColorCycle[camid], so camid must stay below 5 here and in color.
	/// </summary>
	void OnDrawGizmos () {
		Gizmos.color = ColorCycle[camid];
		float h = Mathf.Tan(FOV / 2 * Mathf.Deg2Rad);
		float w = h * (1 / aspect);
		float z =1.0f;
		Vector3[] Corners= new Vector3[4] { new Vector3 (w, h, z)*Scale, new Vector3 (w, -h, z)*Scale, 
			new Vector3 (-w, h, z)*Scale, new Vector3 (-w, -h, z)*Scale};
		for (int i = 0; i < 4; i++) {
			Gizmos.DrawRay (transform.position, transform.rotation * Corners [i]);
		}
		Gizmos.DrawLine (transform.position + transform.rotation * Corners [0], transform.position + transform.rotation * Corners [1]);
		Gizmos.DrawLine (transform.position + transform.rotation * Corners [1], transform.position + transform.rotation * Corners [3]);
		Gizmos.DrawLine (transform.position + transform.rotation * Corners [3], transform.position + transform.rotation * Corners [2]);
		Gizmos.DrawLine (transform.position + transform.rotation * Corners [2], transform.position + transform.rotation * Corners [0]);
	}
}
