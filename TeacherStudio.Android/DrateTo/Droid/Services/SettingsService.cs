using Android.Content;
using Android.App;
using DrateTo.ServiceInterfaces;
using System.Threading.Tasks;
using System;
using System.Linq.Expressions;
using System.Globalization;
using System.Xml.Serialization;
using System.Reflection;

namespace DrateTo.Droid.Services
{
	/// <summary>
	/// Every value lives in the private "TeacherStudio" preferences file, keyed by the property
	/// name. Load and Save do nothing because each write is committed at once.
	/// </summary>
	public class SettingsService : ISettingsService
	{
		private ISharedPreferences _preferences;

		public SettingsService()
		{
			_preferences = Application.Context.GetSharedPreferences("TeacherStudio", FileCreationMode.Private);
		}

		public void Load()
		{
		}

		public Task<T> RestoreFileAsync<T>(string filename) where T : class
		{
			throw new System.NotImplementedException();
		}

        /// <summary>
        /// Dates are stored as invariant "yyyyMMddHHmmss" text, so 2024-03-05 14:07:09 becomes
        /// "20240305140709". The Kind and sub-second part are not kept.
        /// </summary>
        private DateTime ConvertToDateTime(string value)
        {
            var result = DateTime.ParseExact(value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            return result;
        }

        private string ConvertToString(DateTime value)
        {
            string result = value.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture); 
            return result;
        }

        /// <summary>
        /// The type is chosen from the runtime type of defaultValue, so a null default for a
        /// reference type reaches the throw at the end.
        /// </summary>
        public T GetValueOrDefault<T>(Expression<Func<T>> key, T defaultValue)
		{
			string propName = GetPropertyName(key);

			if (defaultValue is DateTime)
			{
                var str = _preferences.GetString(propName, string.Empty);
                if (string.IsNullOrEmpty(str))
                    return defaultValue;
                else
                {
                    var date = ConvertToDateTime(str);
                    // An empty or missing string returns the default. Any other stored text must
                    // match the format exactly, or ParseExact throws.
                    return (T)(object)Convert.ToDateTime(date);
                }
			}
			else if (defaultValue is string)
			{
				return (T)(object)_preferences.GetString(propName, Convert.ToString(defaultValue));
			}
			else if (defaultValue is bool)
			{
				return (T)(object)_preferences.GetBoolean(propName, Convert.ToBoolean(defaultValue));
			}
			else if (defaultValue is int)
			{
				return (T)(object)_preferences.GetInt(propName, Convert.ToInt32(defaultValue));
			}
			else if (defaultValue is long)
			{
				return (T)(object)_preferences.GetLong(propName, Convert.ToInt64(defaultValue));
			}
			else if (defaultValue is float)
			{
				return (T)(object)_preferences.GetFloat(propName, Convert.ToSingle(defaultValue));
			}

			throw new NotImplementedException();
		}

		/// <summary>
		/// Only a plain property access such as () =&gt; Foo gives "Foo". A field or method call
		/// throws ArgumentException.
		/// </summary>
		protected string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
		{
			if (propertyExpression == null)
			{
				throw new ArgumentNullException("propertyExpression");
			}

			var memberExpression = propertyExpression.Body as MemberExpression;

			if (memberExpression == null)
			{
				throw new ArgumentException("Invalid argument", "propertyExpression");
			}

			var property = memberExpression.Member as System.Reflection.PropertyInfo;

			if (property == null)
			{
				throw new ArgumentException("Argument is not a property", "propertyExpression");
			}

			return property.Name;
		}

		public void Save()
		{
		}

		/// <summary>
		/// Returns true only when something was written. Except for bool, a value equal to the
		/// stored one is not written again.
		/// </summary>
		public bool AddOrUpdateValue<T>(Expression<Func<T>> key, object value)
		{
            string propName = GetPropertyName(key);
            var editor = _preferences.Edit();

			if (value is DateTime)
			{	
                var str = ConvertToString((DateTime)value);

                if (_preferences.GetString(propName, string.Empty) != str)
                {
                    editor.PutString(propName, str);
                    editor.Commit();
                    return true;
                }

                return false;
			}
			else if (value is string)
			{
                var str = Convert.ToString(value);
                
                if (_preferences.GetString(propName, string.Empty) != str)
                {
				    editor.PutString(propName, str);
                    editor.Commit();
                    return true;
                }
                return false;
                }
			else if (value is bool)
			{
                // Booleans are always written and always return true, with no comparison first.
                var b = Convert.ToBoolean(value);
				editor.PutBoolean(propName, b);
                editor.Commit();
                return true;
			}
			else if (value is int)
			{
				var i = Convert.ToInt32(value);
                // A missing key is always written, so storing 0 for it is not skipped by the
                // default of 0 used in the comparison.
                if (!_preferences.Contains(propName) || _preferences.GetInt(propName, 0) != i)
                {
                    editor.PutInt(propName, i);
                    editor.Commit();
                    return true;
                }
                
                return false;
            }
			else if (value is long)
			{
                var l = Convert.ToInt64(value);
                if (!_preferences.Contains(propName) || _preferences.GetLong(propName, 0) != l)
                {
                    editor.PutLong(propName, l);
                    editor.Commit();
                    return true;
                }
                return false;
            }
			else if (value is float)
			{
                var f = Convert.ToSingle(value);
                if (!_preferences.Contains(propName) || _preferences.GetFloat(propName, 0) != f)
                {            
                    editor.PutFloat(propName, f);
                    editor.Commit();
                    return true;
                }
                
                return false;
            }

			throw new NotImplementedException();
		}

		/// <summary>
		/// Writes straight to the raw key, with no property-name lookup and no change check.
		/// </summary>
		public void SetValue(string key, string value)
		{
			var editor = _preferences.Edit();
			editor.PutString(key, value);
			editor.Commit();
		}

		public Task SaveFileAsync<T>(T t, string filename) where T : class
		{
			throw new System.NotImplementedException();
		}
	}
}
