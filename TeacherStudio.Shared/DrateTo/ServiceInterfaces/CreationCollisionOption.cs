namespace DrateTo.ServiceInterfaces;

/// <summary>
/// What creating a file or folder does when one of that name already exists.
/// </summary>
public enum CreationCollisionOption
{
    GenerateUniqueName,
    ReplaceExisting,
    FailIfExists,
    OpenIfExists,
}
