namespace DrateTo.TeacherStudio.Licensing;

using System.Globalization;

public class PersonalLicense
{
    public string ?CustomerName { get; set; }
    public string ?LicenseKey { get; set; }
    public DateTime ExpirationDate { get; set; }
    public LicenseKind Kind { get; set; }
    public LicenseState State { get; set; }

    public string ?ValidationKey { get; set; }
    public string ?MachineId { get; set; }
    public LicenseError Error { get; set; }
    public string ?ErrorDescription { get; set; }

    // Fastspring
    public string ?NextBillDate { get; set; }
    public string ?CancellationDate { get; set; }

    public bool IsActive()
    {
        return this.State == LicenseState.Active;
    }

    public bool IsCancelled()
    {        
        return this.State == LicenseState.Deleted;
    }
        
    /// <summary>
    /// True only for a Deleted license whose CancellationDate parses with the current culture and
    /// lies strictly before dateTime. An unparsable or missing date yields false.
    /// </summary>
    public bool IsCancelledAt(DateTime dateTime)
    {
        if ((this.State == LicenseState.Deleted) && DateTime.TryParse(this.CancellationDate, out DateTime parsedDate))
        {
            return dateTime > parsedDate;
        }

        return false;
    }

    /// <summary>
    /// Field order and formatting are part of the key, so reordering, adding a field or changing a
    /// format breaks existing files. Error and ErrorDescription are not hashed. Pass false to
    /// compare without overwriting ValidationKey.
    /// </summary>
    public string GenerateValidationKey(bool updateKey)
    {            
        var result =
            HashHelper.GetMD5Hash(string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}{3}{4}{5}{6}{7}{8}",
                this.CustomerName,
                this.LicenseKey,
                this.ExpirationDate.ToString(CultureInfo.InvariantCulture),
                this.Kind,
                this.MachineId,
                this.State,
                this.NextBillDate,
                this.CancellationDate,
                LicensingConstants.ValidationSuffix));
        
        if (updateKey)
        {
            this.ValidationKey = result;
        }

        return result;
    }
}
