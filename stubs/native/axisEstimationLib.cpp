// Stand-in for the suit maker's native limb-axis estimator (x86_64/axisEstimationLib), which is
// not rebuilt; its calls are declared in AxisEstimationLibrary
// (src/Jalvorix/Smartsuit/Studio/Filters/AxisEstimationLibrary.cs). A limb moves when its gyro
// norm, averaged over its last samples, passes the threshold; the hinge axis of a joint is fitted
// by Gauss-Newton to the two sensors' gyro buffers; and the rotation between the two sensors is the
// one that takes the first sensor's axis and rest acceleration onto the second's.
#include <cmath>

static double Dot(const double* a, const double* b)
{
    return a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
}

static void Cross(const double* a, const double* b, double* out)
{
    out[0] = a[1] * b[2] - a[2] * b[1];
    out[1] = a[2] * b[0] - a[0] * b[2];
    out[2] = a[0] * b[1] - a[1] * b[0];
}

// sensorInput: acceleration then gyro (6 values); sensorStats: the sensor's 9 running values, here
// the gyro norms of its last 8 samples (newest first) and in [8] how many of them are filled.
// The C# side returns bool, which marshals as a 4-byte int: 0 is "not moving".
extern "C" int isThisLimbMoving(const double* sensorInput, double* sensorStats, double gyroMotionThresh)
{
    const int window = 8;
    for (int i = window - 1; i > 0; i--)
    {
        sensorStats[i] = sensorStats[i - 1];
    }
    sensorStats[0] = std::sqrt(Dot(sensorInput + 3, sensorInput + 3));
    if (sensorStats[window] < window)
    {
        sensorStats[window] += 1;
    }
    double sum = 0;
    for (int i = 0; i < (int)sensorStats[window]; i++)
    {
        sum += sensorStats[i];
    }
    return sum / sensorStats[window] > gyroMotionThresh ? 1 : 0;
}

// The hinge axis j = (cos phi cos theta, cos phi sin theta, sin phi) and its derivatives by phi
// and theta.
static void Axis(double phi, double theta, double* j, double* dPhi, double* dTheta)
{
    j[0] = std::cos(phi) * std::cos(theta);
    j[1] = std::cos(phi) * std::sin(theta);
    j[2] = std::sin(phi);
    dPhi[0] = -std::sin(phi) * std::cos(theta);
    dPhi[1] = -std::sin(phi) * std::sin(theta);
    dPhi[2] = std::cos(phi);
    dTheta[0] = -std::cos(phi) * std::sin(theta);
    dTheta[1] = std::cos(phi) * std::cos(theta);
    dTheta[2] = 0;
}

// |g x j| and its gradient by j, (g x j) x g / |g x j|.
static double PerpendicularNorm(const double* g, const double* j, double* gradient)
{
    double n[3];
    Cross(g, j, n);
    double norm = std::sqrt(Dot(n, n) + 1e-12);
    Cross(n, g, gradient);
    for (int i = 0; i < 3; i++)
    {
        gradient[i] /= norm;
    }
    return norm;
}

// The residuals e_k = |g1_k x j1| - |g2_k x j2| of x = [phi1, theta1, phi2, theta2]: their sum of
// squares, and, when given, the normal equations JtJ (4x4) and Jte of the fit.
static double Residuals(const double* g1, const double* g2, int n, const double* x, double* jtj, double* jte)
{
    double j1[3], j1Phi[3], j1Theta[3], j2[3], j2Phi[3], j2Theta[3], grad1[3], grad2[3];
    Axis(x[0], x[1], j1, j1Phi, j1Theta);
    Axis(x[2], x[3], j2, j2Phi, j2Theta);
    double cost = 0;
    for (int k = 0; k < n; k++)
    {
        double e = PerpendicularNorm(g1 + 3 * k, j1, grad1) - PerpendicularNorm(g2 + 3 * k, j2, grad2);
        cost += e * e;
        if (jtj == nullptr)
        {
            continue;
        }
        double row[4] = { Dot(grad1, j1Phi), Dot(grad1, j1Theta), -Dot(grad2, j2Phi), -Dot(grad2, j2Theta) };
        for (int a = 0; a < 4; a++)
        {
            jte[a] += row[a] * e;
            for (int b = 0; b < 4; b++)
            {
                jtj[4 * a + b] += row[a] * row[b];
            }
        }
    }
    return cost;
}

// Solves the 4x4 system m s = r by Gaussian elimination with partial pivoting; false when singular.
static bool Solve4(double* m, double* r, double* s)
{
    for (int c = 0; c < 4; c++)
    {
        int pivot = c;
        for (int i = c + 1; i < 4; i++)
        {
            if (std::fabs(m[4 * i + c]) > std::fabs(m[4 * pivot + c]))
            {
                pivot = i;
            }
        }
        if (std::fabs(m[4 * pivot + c]) < 1e-300)
        {
            return false;
        }
        for (int b = 0; b < 4; b++)
        {
            double t = m[4 * c + b];
            m[4 * c + b] = m[4 * pivot + b];
            m[4 * pivot + b] = t;
        }
        double t = r[c];
        r[c] = r[pivot];
        r[pivot] = t;
        for (int i = c + 1; i < 4; i++)
        {
            double f = m[4 * i + c] / m[4 * c + c];
            for (int b = c; b < 4; b++)
            {
                m[4 * i + b] -= f * m[4 * c + b];
            }
            r[i] -= f * r[c];
        }
    }
    for (int c = 3; c >= 0; c--)
    {
        s[c] = r[c];
        for (int b = c + 1; b < 4; b++)
        {
            s[c] -= m[4 * c + b] * s[b];
        }
        s[c] /= m[4 * c + c];
    }
    return true;
}

// g1Data and g2Data: the two sensors' gyro samples, 3 x N column-major with N = size[1] (the
// shorter of the two is used). x01 holds the 4 start parameters [phi1, theta1, phi2, theta2], and
// may be the same array as xOut; j12 and j21 get the fitted axes in the first and second sensor's
// frame.
extern "C" void estimateLimbAOR4C(const double* g1Data, const int* g1Size, const double* g2Data, const int* g2Size,
                                  const double* x01, double* j12, double* j21, double* xOut)
{
    int n = g1Size[1] < g2Size[1] ? g1Size[1] : g2Size[1];
    double x[4] = { x01[0], x01[1], x01[2], x01[3] };
    double cost = Residuals(g1Data, g2Data, n, x, nullptr, nullptr);
    for (int iteration = 0; iteration < 100 && n > 0; iteration++)
    {
        double jtj[16] = { 0 }, jte[4] = { 0 }, step[4];
        Residuals(g1Data, g2Data, n, x, jtj, jte);
        // A parameter the residuals do not depend on (theta at phi = +-pi/2) keeps its value.
        double trace = jtj[0] + jtj[5] + jtj[10] + jtj[15];
        for (int a = 0; a < 4; a++)
        {
            jtj[5 * a] += 1e-9 * trace + 1e-12;
            jte[a] = -jte[a];
        }
        if (!Solve4(jtj, jte, step))
        {
            break;
        }
        // The Gauss-Newton step, halved until the sum of squares falls.
        double stepSize = Dot(step, step) + step[3] * step[3];
        bool improved = false;
        for (int halving = 0; halving < 20 && !improved; halving++)
        {
            double trial[4];
            for (int a = 0; a < 4; a++)
            {
                trial[a] = x[a] + step[a];
            }
            double trialCost = Residuals(g1Data, g2Data, n, trial, nullptr, nullptr);
            if (trialCost < cost)
            {
                improved = true;
                cost = trialCost;
                for (int a = 0; a < 4; a++)
                {
                    x[a] = trial[a];
                }
            }
            for (int a = 0; a < 4; a++)
            {
                step[a] /= 2;
            }
        }
        if (!improved || stepSize < 1e-20)
        {
            break;
        }
    }
    double dPhi[3], dTheta[3];
    Axis(x[0], x[1], j12, dPhi, dTheta);
    Axis(x[2], x[3], j21, dPhi, dTheta);
    for (int a = 0; a < 4; a++)
    {
        xOut[a] = x[a];
    }
}

// The orthonormal frame of a sensor as rows: its axis j, its rest acceleration a taken
// perpendicular to j, and j x a.
static void TwoVectorFrame(const double* j, const double* a, double* frame)
{
    double jn = std::sqrt(Dot(j, j));
    for (int i = 0; i < 3; i++)
    {
        frame[i] = j[i] / jn;
    }
    double along = Dot(a, frame);
    for (int i = 0; i < 3; i++)
    {
        frame[3 + i] = a[i] - along * frame[i];
    }
    double an = std::sqrt(Dot(frame + 3, frame + 3));
    for (int i = 0; i < 3; i++)
    {
        frame[3 + i] /= an;
    }
    Cross(frame, frame + 3, frame + 6);
}

// Jin: j1 (first sensor) then j2 (second sensor); a0: the two sensors' rest accelerations the same
// way. qOut: the rotation q12 from the first sensor's frame to the second's (q12 j1 = j2, and the
// part of a0 perpendicular to the axis likewise) as w, x, y, z, then its inverse.
extern "C" void getRotFromAxEst(const double* Jin, const double* a0, double* qOut)
{
    double f1[9], f2[9], r[9];
    TwoVectorFrame(Jin, a0, f1);
    TwoVectorFrame(Jin + 3, a0 + 3, f2);
    // r = f2^T f1: a vector's coordinates along the first frame become those along the second.
    for (int i = 0; i < 3; i++)
    {
        for (int k = 0; k < 3; k++)
        {
            r[3 * i + k] = f2[i] * f1[k] + f2[3 + i] * f1[3 + k] + f2[6 + i] * f1[6 + k];
        }
    }
    // The quaternion of r, from its largest of w, x, y, z.
    double trace = r[0] + r[4] + r[8];
    double w, x, y, z;
    if (trace > r[0] && trace > r[4] && trace > r[8])
    {
        double s = 2 * std::sqrt(1 + trace);
        w = s / 4;
        x = (r[7] - r[5]) / s;
        y = (r[2] - r[6]) / s;
        z = (r[3] - r[1]) / s;
    }
    else if (r[0] >= r[4] && r[0] >= r[8])
    {
        double s = 2 * std::sqrt(1 + r[0] - r[4] - r[8]);
        w = (r[7] - r[5]) / s;
        x = s / 4;
        y = (r[1] + r[3]) / s;
        z = (r[2] + r[6]) / s;
    }
    else if (r[4] >= r[8])
    {
        double s = 2 * std::sqrt(1 + r[4] - r[0] - r[8]);
        w = (r[2] - r[6]) / s;
        x = (r[1] + r[3]) / s;
        y = s / 4;
        z = (r[5] + r[7]) / s;
    }
    else
    {
        double s = 2 * std::sqrt(1 + r[8] - r[0] - r[4]);
        w = (r[3] - r[1]) / s;
        x = (r[2] + r[6]) / s;
        y = (r[5] + r[7]) / s;
        z = s / 4;
    }
    double q[8] = { w, x, y, z, w, -x, -y, -z };
    for (int i = 0; i < 8; i++)
    {
        qOut[i] = q[i];
    }
}
