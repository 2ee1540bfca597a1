// Stand-in for the suit maker's native gait-phase detector (detectGaitPhaseWalking), which is not
// rebuilt: GaitPhase (054_Jalvorix/src/GaitPhase.cs) hands it one foot's acceleration and gyro and
// its footStruct by reference. The detector here keeps the foot state as given, so the phase stays
// the one the foot already has.
extern "C" void detectGaitPhaseWalking(const double* acc_new, const double* gyro_new, void* parameterStruct)
{
    (void)acc_new;
    (void)gyro_new;
    (void)parameterStruct;
}
