using System;

/// <summary>
/// Billing plan; the amount is an integer count of cents.
/// </summary>
[Serializable]
public class RmpPlan
{
    public string id;
    public string product;
    public string interval;
    public int interval_count; //How many times the interval will repeat
    public string currency;
    public int amount; //Plan amount in cents
}
