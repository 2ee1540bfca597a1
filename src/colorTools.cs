using UnityEngine;

public class colorTools
{
    #region Color format conversion (HSV-to-RGB)
    /// <summary>
    /// h is in degrees and is wrapped into 0 to 360; S and V are expected in 0 to 1, and the
    /// results are 0 to 255.
    /// </summary>
    public void HsvToRgb(double h, double S, double V, out int r, out int g, out int b)
    {
        double H = h;
        while (H < 0) { H += 360; };
        while (H >= 360) { H -= 360; };
        double R, G, B;
        if (V <= 0)
        {
            R = G = B = 0;
        }
        else if (S <= 0)
        {
            R = G = B = V;
        }
        else
        {
            double hf = H / 60.0;
            // hf picks the 60-degree sector; for example, h = 150 gives i = 2 and f = 0.5.
            int i = (int)Mathf.Floor((float)hf);
            double f = hf - i;
            double pv = V * (1 - S);
            double qv = V * (1 - S * f);
            double tv = V * (1 - S * (1 - f));
            switch (i)
            {
                // Red is the dominant color
                case 0:
                    R = V;
                    G = tv;
                    B = pv;
                    break;

                // Green is the dominant color
                case 1:
                    R = qv;
                    G = V;
                    B = pv;
                    break;

                case 2:
                    R = pv;
                    G = V;
                    B = tv;
                    break;

                // Blue is the dominant color
                case 3:
                    R = pv;
                    G = qv;
                    B = V;
                    break;

                case 4:
                    R = tv;
                    G = pv;
                    B = V;
                    break;

                // Red is the dominant color
                case 5:
                    R = V;
                    G = pv;
                    B = qv;
                    break;

                // Just in case we overshoot on our math by a little, we put these here. Since its a switch it won't slow us down at all to put these here.
                case 6:
                    R = V;
                    G = tv;
                    B = pv;
                    break;
                case -1:
                    R = V;
                    G = pv;
                    B = qv;
                    break;

                // The color is not defined
                default:
                    R = G = B = V; // Just pretend its black/white
                    break;
            }
        }
        // Results are truncated, not rounded, so V = 1 gives 255 and V = 0.999 gives 254.
        r = Clamp((int)(R * 255.0));
        g = Clamp((int)(G * 255.0));
        b = Clamp((int)(B * 255.0));
    }

    /// <summary>
    /// Clamp a value to 0-255
    /// </summary>
    private int Clamp(int i)
    {
        if (i < 0) return 0;
        if (i > 255) return 255;
        return i;
    }
    #endregion
    public static float hue(Color rgb)
    {
        float h, s, l;
        RGB2HSL(rgb, out h, out s, out l);
        return h;
    }
    public static float saturation(Color rgb)
    {
        float h, s, l;
        RGB2HSL(rgb, out h, out s, out l);
        return s;

    }
    /// <summary>
    /// Outputs are h, s and l, each in 0 to 1; h is a fraction of a full turn, not degrees.
    /// </summary>
    public static void RGB2HSL(Color rgb, out float h, out float s, out float l)
    {
        float r, g, b;
        r = rgb.r;
        g = rgb.g;
        b = rgb.b;

        h = 0;
        s = 0;
        l = 0;

        float M = Mathf.Max(r, g);
        M = Mathf.Max(M, b);

        float m = Mathf.Min(r, g);
        m = Mathf.Min(m, b);

        //luminance
        l = (M + m) / 2.0f;

        // if L = 0, S = 0 and H is undefined.
        if (l <= 0)
        {
            return; }

                //Chromacity
                float C = M - m;
        //saturation
        s = C;
        if (s > 0)
        {
            // For l above 0.5 the divisor is 2 - M - m, which keeps s at or below 1.
            s /= (l <= 0.5f) ? (M + m) : (2 - M - m);
        }
        else
        {
            return; // if C = 0, S = 0, and H is undefined
        }

        float R = (M - r) / C;
        float G = (M - g) / C;
        float B = (M - b) / C;

        if (r == M)
            h = (g == m ? 5.0f + B : 1.0f - G);
        else if (g == M)
            h = (b == m ? 1.0f + R : 3.0f - B);
        else // b==M
            h = (r == m ? 3.0f + G : 5.0f - R);

        // The sector value from 0 to 6 is scaled to 0 to 1; for example, pure green gives 2/6.
        h = h / 6.0f;
    }
}
