// Stand-in for the suit maker's native gait-phase detector (detectGaitPhaseWalking), which is not
// rebuilt: GaitPhase (src/Jalvorix/GaitPhase.cs) hands it one foot's acceleration (g) and gyro
// (rad/s) and its footStruct by reference. Here a small state machine over Phase (FootFlat 0,
// PreSwing 1, Swing 2, Loading 3), kept in lastPhase: the foot rests when |acc| lies within 3 standard
// deviations of the seeded mean and |gyro| below its mean plus 3 standard deviations; it leaves
// FootFlat when it moves, swings once the gyro passes 2 rad/s, lands on a jerk above jerk_max after at
// least 0.1 s of swing, and stands again after 5 samples at rest.
#include <cmath>

// The layout of GaitPhase.cs's statistics and footStruct: doubles and fixed arrays in field order.
struct statistics
{
    double cnt_a, mn_a, M2_a, a_std;
    double cnt_g, mn_g, M2_g, g_std;
    double cnt_p, mn_p, M2_p, p_std;
    double cnt_a_PS, mn_a_PS, M2_a_PS, a_PS_std;
};

struct footStruct
{
    double lastPhase;
    double accOld[3];
    double gyroOld[3];
    double rotAng[3];
    struct statistics statistics;
    double pitchSign;
    double pitchRate;
    double t_to;
    double q[4];
    double flatCount;
    double preSwingSwitches[2];
    double Ts;
    double jerk_max;
    double n_ff;
    double t_m_ff;
    double a_toe[3];
    double jerk[3];
};

enum Phase { FootFlat = 0, PreSwing = 1, Swing = 2, Loading = 3 };

static double norm(const double* v)
{
    return std::sqrt(v[0] * v[0] + v[1] * v[1] + v[2] * v[2]);
}

extern "C" void detectGaitPhaseWalking(const double* acc_new, const double* gyro_new, void* parameterStruct)
{
    footStruct* foot = static_cast<footStruct*>(parameterStruct);
    const statistics& s = foot->statistics;
    double a = norm(acc_new);
    double g = norm(gyro_new);
    for (int i = 0; i < 3; i++)
    {
        foot->jerk[i] = (acc_new[i] - foot->accOld[i]) / foot->Ts;
    }
    bool rest = std::fabs(a - s.mn_a) <= 3 * s.a_std && g < s.mn_g + 3 * s.g_std;
    foot->flatCount = rest ? foot->flatCount + 1 : 0;

    int phase = (int)std::lround(foot->lastPhase);
    switch (phase)
    {
        case FootFlat:
            if (!rest) phase = PreSwing;
            break;
        case PreSwing:
            if (rest) phase = FootFlat;
            else if (g > 2)
            {
                phase = Swing;
                foot->t_to = 0;
            }
            break;
        case Swing:
            foot->t_to += foot->Ts;
            // The sample time is a float widened to double: allow its rounding at 0.1 s.
            if (foot->t_to >= 0.1 - 1e-6 && norm(foot->jerk) > foot->jerk_max) phase = Loading;
            else if (foot->flatCount >= 5) phase = FootFlat;
            break;
        default:
            if (foot->flatCount >= 5) phase = FootFlat;
            break;
    }
    foot->lastPhase = phase;
    for (int i = 0; i < 3; i++)
    {
        foot->accOld[i] = acc_new[i];
        foot->gyroOld[i] = gyro_new[i];
    }
}
