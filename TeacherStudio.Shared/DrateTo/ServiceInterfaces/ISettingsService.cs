using System.Linq.Expressions;

namespace DrateTo.ServiceInterfaces;

/// <summary>
/// The platform's store of settings. A value is keyed by the name of the property the expression
/// reads, so () =&gt; Language is kept as "Language".
/// </summary>
public interface ISettingsService
{
    T GetValueOrDefault<T>(Expression<Func<T>> key, T defaultValue);

    /// <summary>
    /// True when the value was written.
    /// </summary>
    bool AddOrUpdateValue<T>(Expression<Func<T>> key, object value);
}
