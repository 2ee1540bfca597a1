// Stand-in for the suit maker's native limb-axis estimator (x86_64/axisEstimationLib), which is
// not rebuilt; its calls are declared in AxisEstimationLibrary
// (064_JalvorixSmartsuitStudioFilters/src/AxisEstimationLibrary.cs). No limb reads as moving, the
// axis estimate gives back its start point, and the rotation between the two sensors of a joint is
// the identity.

// sensorInput: acceleration then gyro (6 values); sensorStats: the sensor's 9 running values.
// The C# side returns bool, which marshals as a 4-byte int: 0 is "not moving".
extern "C" int isThisLimbMoving(const double* sensorInput, double* sensorStats, double gyroMotionThresh)
{
    (void)sensorInput;
    (void)sensorStats;
    (void)gyroMotionThresh;
    return 0;
}

// x01 and xOut hold the 4 start parameters of the fit (and may be the same array); j12 and j21,
// the two hinge axes, are left as the caller gave them.
extern "C" void estimateLimbAOR4C(const double* g1Data, const int* g1Size, const double* g2Data, const int* g2Size,
                                  const double* x01, double* j12, double* j21, double* xOut)
{
    (void)g1Data;
    (void)g1Size;
    (void)g2Data;
    (void)g2Size;
    (void)j12;
    (void)j21;
    for (int i = 0; i < 4; i++)
    {
        xOut[i] = x01[i];
    }
}

// qOut: the rotation from the first sensor to the second as w, x, y, z, then its inverse.
extern "C" void getRotFromAxEst(const double* Jin, const double* a0, double* qOut)
{
    (void)Jin;
    (void)a0;
    static const double identity[8] = { 1, 0, 0, 0, 1, 0, 0, 0 };
    for (int i = 0; i < 8; i++)
    {
        qOut[i] = identity[i];
    }
}
