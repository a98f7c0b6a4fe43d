namespace CrossPlatformRefitInternalGenerated;

// Marks the checked-in Refit clients in Generated.cs so a linker or trimmer keeps them.
[AttributeUsage(AttributeTargets.Class)]
internal sealed class PreserveAttribute : Attribute
{
}
