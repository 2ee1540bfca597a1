/*
 * Reports whether the loaded subscriptions include an active studio trial and how many days
 * remain, either as a number or as display text.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "ActiveSubscriptionsData.Asset", menuName = "Studio/Sources/Active Subscriptions data")]
    public class DataSourceActiveSubscriptions : StudioDataSource<RmpSubscription>
    {
        /// <summary>
        /// Uses the first trialing studio subscription whose trial_end is still in the future. Days
        /// are rounded up, so 36 hours left is 1.5 days and gives daysLeft 2. With no such
        /// subscription, daysLeft is -1.
        /// </summary>
        public bool IsTrial(out int daysLeft)
        {
            foreach(var subscription in _data)
            {
                if(subscription.plan.product == "telridex_studio" && subscription.status == "trialing")
                {
                    long unixTimeNow = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    // trial_end is in Unix seconds, so it is scaled to milliseconds before the
                    // current time is subtracted.
                    long unixTrialTime = subscription.trial_end * 1000L - unixTimeNow;
                    if(unixTrialTime > 0)
                    {
                        double trialDays = ConvertMSToDays(unixTrialTime);
                        daysLeft = Mathf.CeilToInt((float)trialDays);
                        return true;
                    }
                }
            }
            daysLeft = -1;
            return false;
        }

        private double ConvertMSToDays(double ms)
        {
            return ms / 1000 / 60 / 60 / 24;
        }

        public string DaysLeftOfTrialString
        {
            get
            {
                int daysLeft;
                // Returns an empty string when no trial is active.
                return IsTrial(out daysLeft) ? daysLeft.ToString() : "";
            }
        }
    }
}
