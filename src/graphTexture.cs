/*
 * A scrolling line graph drawn into a Texture2D. Values are plotted as single pixels in the
 * current column, and advance moves to the next column, wrapping at the width, clears it and
 * uploads the texture. The draw rect offsets the texture coordinates by the current column so the
 * display scrolls.
 */
using UnityEngine;

public class graphTexture
{
    private Texture2D _texture;
    private int step;
    private float min;
    private float max;
    public Color background;
    private Color[] clearline;

    public float val;

    public graphTexture()
    {
        Init();
    }

    /// <summary>
    /// Width first, as in Init.
    /// </summary>
    public graphTexture(int w, int h, float _min, float _max, Color bg)
    {
        Init(w, h, _min, _max, bg);
    }

    private float tileX
    {
        // For example, step 64 on a width of 256 gives 0.25.
        get { return 1.0f / _texture.width * step; }
    }

    public Vector3 textureOffset
    {
        get { return new Vector2(tileX, 0); }
    }

    /// <summary>
    /// init with default values
    /// </summary>
    public void Init()
    {
        Init(256, 64, -1, 1, Color.clear );
    }

    public void Init(int w, int h, float _min, float _max, Color bg)
    {
        min = _min;
        max = _max;

        // No mipmaps are made, so each pixel maps directly to one plot point.
        _texture = new Texture2D(w, h, TextureFormat.RGBA32, false);

        // Point filtering keeps the one-pixel plot marks sharp instead of blurred.
        _texture.filterMode = FilterMode.Point;

        // The clearline array is filled from bg.
        clearline = new Color[_texture.height];
        for (int i = 0; i < clearline.Length; i++)
        {
            clearline[i] = bg;
        }

        // The bg argument only fills clearline here and isn't stored in the background field.
        step = 0;
    }

    public Texture2D texture
    {
        get { return _texture; }
        set { _texture = value; }
    }

    public void plot(float value, Color color)
    {
        // InverseLerp clamps to 0 to 1, so rows range from 1 to height-1 and out-of-range values
        // stick to the edges. With height 64, min -1 and max 1, the value 0 lands on row 32. The
        // pixel isn't visible until advance calls Apply.
        _texture.SetPixel(step, Mathf.FloorToInt(Mathf.InverseLerp(min, max, value) * (_texture.height - 2) + 1), color);
    }

    /// <summary>
    /// cycle to next pixel row in graphTexture
    /// </summary>
    public void advance()
    {
        // The column wraps. For example, step 255 on a width of 256 goes back to 0.
        step = Mathf.FloorToInt(Mathf.Repeat(step + 1, _texture.width));

        // The new column is wiped with the background before anything is plotted into it, which
        // erases the data from the last wrap.
        _texture.SetPixels(step, 0, 1, _texture.height, clearline);

        // Apply uploads every SetPixel and SetPixels change since the last call.
        _texture.Apply();
    }

    /// <summary>
    /// set texture min and max
    /// </summary>
    /// <param name="newMin"></param>
    /// <param name="newMax"></param>
    public void setMinMax(float newMin, float newMax, bool scale = false)
    {
        min = newMin;
        max = newMax;
    }

    private void Start()
    {
        background = Color.white;
        background.a = 0.0f;

        Init(256, 128, -1, 1, Color.clear);
    }

    /// <summary>
    /// destroy internal texture
    /// </summary>
    public void Kill()
    {
        // This destroys the texture made by Init, and plot and advance can't be used afterward.
        GameObject.Destroy(_texture);
    }

    private void Update()
    {
        plot(Mathf.Sin(Time.time), Color.red);
        plot(Mathf.Sin(Time.time + 1), Color.green);
        plot(Mathf.Sin(Time.time + 2), Color.blue);
    }

    private void FixedUpdate()
    {
        advance();
    }

    /// <summary>
    /// scroll amount in Rect form for GL DrawTextureWithTexCoords
    /// </summary>
	private Rect rectOffset
    {
        // A full-size window shifted by tileX, so the visible strip starts at the current column.
        get { return new Rect(textureOffset, Vector2.one); }
    }

    public void drawGUI(Rect rect)
    {
        GUI.DrawTextureWithTexCoords(rect, _texture, rectOffset);
    }

    void OnGUI()
    {
        drawGUI(new Rect(10, 10, 256, 128) );
     }
}
