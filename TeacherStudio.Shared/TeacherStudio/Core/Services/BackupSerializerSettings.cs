using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace TeacherStudio.Core.Services;

[ExcludeFromCodeCoverage]
internal static class BackupSerializerSettings
{
    private static JsonSerializerSettings _jsonSerializerSettings;

    /// <summary>
    /// This Method returns the JsonSerializerSttings used in backup strategies.
    /// To add a custom converter use the "JsonSerializerSttings.Converters.Add()" method.
    /// Ex:
    /// <code>
    /// JsonSerializerSttings settings = BackupSerializerSettings.GetJsonSerializerSettings();
    /// settings.Converters.Add(new CustomJsonBoolConverter());
    /// </code>
    /// </summary>
    /// <returns>the JsonSerializerSttings used in backup strategies</returns>
    public static JsonSerializerSettings GetJsonSerializerSettings()
    {
        // Built lazily on first call and cached; the null check is not locked, so concurrent first
        // calls may each build an instance.
        if (_jsonSerializerSettings is null)
        {
            _jsonSerializerSettings = new JsonSerializerSettings
            {
                DateFormatString = "yyyy'-'MM'-'dd' 'HH':'mm':'ss"
            };
            // Every caller gets the same instance, so converters added by callers affect all later
            // backups.
            _jsonSerializerSettings.Converters.Add(new DrateTo.Common.CustomJsonBoolConverter());
        }

        return _jsonSerializerSettings;
    }
}
