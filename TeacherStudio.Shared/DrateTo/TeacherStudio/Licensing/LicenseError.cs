namespace DrateTo.TeacherStudio.Licensing;

/// <summary>
/// None must stay the first member (zero), because the feature checks compare the stored last error
/// with 0.
/// </summary>
public enum LicenseError
{
    None,

    NoNetworkConnectivity,
    FileCorrupt,
    FileNotFound,
    FileEmpty,
    TamperedFile,
    MachineIdNotMatching,
    Expired,

    NoFastSpringCredentials,
    Unknown,
    QueryFaulty,
    OrderNotFound,
    CustomerNameNotMatching,

    InternalServerError,
    EmptySubscriptionId,
    SubscriptionNotOk,
    SubscriptionNotValid,
    SubscriptionDeserializationError,
    NoActivations,
    NoMachineActivation,
    LicenseGenerationFailed,

    Inactive
}
