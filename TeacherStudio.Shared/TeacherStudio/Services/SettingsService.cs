using System;
using System.IO;
using System.Linq.Expressions;
using DrateTo.ServiceInterfaces;
using Newtonsoft.Json.Linq;

namespace TeacherStudio.Services;

/// <summary>
/// Every value lives in settings.json in the app's folder under the user's application data
/// (the folder AppleStorageService uses as its local folder), keyed by the property name. Each
/// write saves the file at once.
/// </summary>
public class SettingsService : ISettingsService
{
    private readonly string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "TeacherStudio", "settings.json");
    private readonly JObject _values;

    public SettingsService()
    {
        _values = File.Exists(_path) ? JObject.Parse(File.ReadAllText(_path)) : new JObject();
    }

    public T GetValueOrDefault<T>(Expression<Func<T>> key, T defaultValue)
    {
        lock (_values)
        {
            return _values.TryGetValue(GetPropertyName(key), out JToken value) ? value.ToObject<T>() : defaultValue;
        }
    }

    public bool AddOrUpdateValue<T>(Expression<Func<T>> key, object value)
    {
        lock (_values)
        {
            _values[GetPropertyName(key)] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, _values.ToString());
            return true;
        }
    }

    /// <summary>
    /// Only a plain property access such as () =&gt; Foo gives "Foo".
    /// </summary>
    private static string GetPropertyName<T>(Expression<Func<T>> key) => ((MemberExpression)key.Body).Member.Name;
}
