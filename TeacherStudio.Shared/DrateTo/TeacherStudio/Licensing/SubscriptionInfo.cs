namespace DrateTo.TeacherStudio.Licensing;

/// <summary>
/// Dates stay as the server's strings; nothing here parses them.
/// </summary>
public class SubscriptionInfo
{
    public string ?CancelUrl { get; set; }
    public string ?UpdateUrl { get; set; }

    public string ?NextBillDate { get; set; }    
    public string ?CancellationEffectiveDate { get; set; }
}
