using System;
using Jalvorix.Smartsuit;

/// <summary>
/// Subscription record; all time values are stored as long numbers.
/// </summary>
[Serializable]
public class RmpSubscription : IValuable
{
    public string id;
    public long billing_cycle_anchor;
    public bool cancel_at_period_end; //if true subscription wont be renewed
    public long cancel_at; //Date of when the subscription will be canceled
    public long current_period_end;
    public long current_period_start;
    public RmpPlan plan;
    public int quantity; //Equal to number of seats
    //https://stripe.com/docs/api/subscriptions/object#subscription_object-status
    public string status; //The status of the subsctiption, values: active, past_due, unpaid, cancele, incomplete, incomplete_expired, trialing, 
    public long trial_end;
    public string latest_invoice;

    /// <summary>
    /// The subscription id is its value.
    /// </summary>
    public string AsValue()
    {
        return id;
    }
}
