using log4net;
using System;
using System.Collections.Generic;

namespace Garbenia.EAC.Utilities.Configuration
{
	/// <summary>
	/// Base for keyed string settings loaded by a subclass into a case-insensitive cache that
	/// reloads after the refresh interval. Lookups go container override first, then environment
	/// override, then the cached source value.
	/// </summary>
	public abstract class Configuration
	{
		protected readonly ILog Logger;

		protected const string EnvironmentValueOverridePrefix_Default = "IAENV_";

		private readonly object ConfigurationLock = new object();

		/// <summary>
		/// Process-wide and one-way: once AsContainerMode is called, every instance tries the
		/// "_container" suffixed key before the plain one.
		/// </summary>
		public static bool IsContainerMode { get; private set; } = false;

		private readonly Dictionary<string, string> InnerValues = new Dictionary<string, string>();

		/// <summary>
		/// Starts as DateTime.Now, but the constructor's ResetValues sets it to MinValue, so the
		/// first read always loads.
		/// </summary>
		private DateTime NextValuesRefresh = DateTime.Now;

		private static readonly string[] SecretKeyMarkers = { "password", "pwd", "secret", "key", "token", "connectionstring", "initvector" };

		public Configuration()
		{
			Logger = LogManager.GetLogger(GetType());
			// Calls the virtual InnerResetValues before the derived constructor body has run, so
			// overrides must only touch state that is already initialised.
			ResetValues();
		}

		public static void AsContainerMode()
		{
			IsContainerMode = true;
		}

		/// <summary>
		/// Keys are lower-cased on both store and lookup, so "ConnectionString" and
		/// "connectionString" match the same entry.
		/// </summary>
		private static string AsKey(string propertyName)
		{
			return propertyName.ToLower();
		}

		private Dictionary<string, string> Values
		{
			get
			{
				// Double-checked refresh: the outer test avoids taking the lock on most reads, and
				// the inner test stops a second thread reloading straight after another thread's
				// reload.
				DateTime now = DateTime.Now;
				if (now > NextValuesRefresh)
				{
					lock (ConfigurationLock)
					{
						if (now > NextValuesRefresh)
						{
							// Clear before load because AddValue uses Dictionary.Add, which throws
							// on a key that is already present.
							InnerValues.Clear();
							LoadValues();
							// Uses a fresh DateTime.Now rather than the captured now, so a slow
							// load does not shorten the next interval.
							NextValuesRefresh = DateTime.Now.AddMinutes(EnvironmentConfiguration.ResetValuesIntervalInMinutes);
						}
					}
				}
				return InnerValues;
			}
		}

		/// <summary>
		/// Sets a property value. Used when loading from a source - database, XML, etc.
		/// </summary>
		/// <param name="propertyName">Name of the property to set.</param>
		/// <param name="value">Value to the property to set.</param>
		protected void AddValue(string propertyName, string value)
		{
			// Dictionary.Add throws if two source names lower-case to the same key, for example
			// two environment variables differing only in case.
			InnerValues.Add(AsKey(propertyName), value);
		}

		/// <summary>
		/// If the configuration is cached, this will reset the cache so the next time a
		/// value is retrieved it will be reloaded from the source.
		/// </summary>
		protected void ResetValues()
		{
			InnerResetValues();
			// MinValue makes the next Values read reload, whatever interval is configured.
			NextValuesRefresh = DateTime.MinValue;
		}

		protected virtual void InnerResetValues() { }

		/// <summary>
		/// Returns the value based on the given property name or empty string if not found.
		/// </summary>
		/// <param name="propertyName">Name of the property to get the value for.</param>
		/// <returns>Value of the configuration property or empty string if not found.</returns>
		protected string Value(string propertyName)
		{
			return Value(propertyName, string.Empty);
		}

		/// <summary>
		/// Returns the value based on the given property name or the default if not found.
		/// </summary>
		/// <param name="propertyName">Name of the property to get the value for.</param>
		/// <param name="defaultValue">Default value to return if not found.</param>
		/// <returns>Matching property's value or default if not found.</returns>
		protected string Value(string propertyName, string defaultValue)
		{
			// A value that is present but empty counts as missing, so an empty setting never hides
			// the default.
			if (TryGetPropertyNameValueWithContainerOverride(propertyName, out var value) == false || string.IsNullOrEmpty(value))
			{
				return defaultValue;
			}
			return value;
		}

		/// <summary>
		/// Returns the value based on the given property name or the default if not found.
		/// </summary>
		/// <param name="propertyName">Name of the property to get the value for.</param>
		/// <param name="defaultValue">Default value to return if not found.</param>
		/// <returns>Matching property's value or default if not found.</returns>
		protected T Value<T>(string propertyName, T defaultValue) where T : struct
		{
			if (TryGetPropertyNameValueWithContainerOverride(propertyName, out string value) == false || string.IsNullOrEmpty(value))
			{
				return defaultValue;
			}
			return As(propertyName, value, defaultValue);
		}

		/// <summary>
		/// Converts the given value to the given type or returns the default if unable to.
		/// </summary>
		/// <typeparam name="T">The type to convert the value to.</typeparam>
		/// <param name="propertyName">Name of the property being retrieved.</param>
		/// <param name="value">Value of the property to convert.</param>
		/// <param name="defaultValue">Default value to return if not found.</param>
		/// <returns>The converted value or the default if the conversion could not be completed.</returns>
		protected T As<T>(string propertyName, string value, T defaultValue) where T : struct
		{
			// do we have a value providing we are not going to run into parsing errors from it not existing?
			if (string.IsNullOrEmpty(value))
			{
				return defaultValue;
			}

			// is it a boolean?  if not just keep going
			if (typeof(T) == typeof(bool))
			{
				if (bool.TryParse(value, out bool boolValue))
				{
					return (T)(object)boolValue;
				}
			}

			// is it an integer?  if not just keep going
			if (typeof(T) == typeof(int))
			{
				if (int.TryParse(value, out int intValue))
				{
					return (T)(object)intValue;
				}
			}

			// is it an enum?
			if (typeof(T).IsEnum)
			{
				// Case-insensitive, and Enum.TryParse also accepts numeric strings, so "2" parses
				// even if no member has that value.
				if (Enum.TryParse(value, true, out T enumValue))
				{
					return enumValue;
				}
			}


			if (Logger.IsDebugEnabled)
			{
				Logger.Debug($"Configuration value '{value}' for '{propertyName}' could not be converted to the correct type.");
			}

			return defaultValue;
		}

		protected static string AsString<T>(T value) where T : struct
		{
			return value.ToString();
		}

		/// <summary>
		/// Matches on the property name, not the value, so any key containing "key" (including
		/// "monkey") is masked in logs.
		/// </summary>
		private static string MaskSecretValue(string propertyName, string value)
		{
			string key = AsKey(propertyName ?? string.Empty);
			foreach (var marker in SecretKeyMarkers)
			{
				if (key.Contains(marker))
				{
					return "*****";
				}
			}
			return value;
		}

		/// <summary>
		/// "_container" in lower case; callers must pass names whose case matches for the EndsWith
		/// test to work.
		/// </summary>
		private static readonly string ContainerKeySuffix = AsKey("_Container");

		private bool TryGetPropertyNameValueWithContainerOverride(string propertyName, out string value)
		{
			// Only try the container override for keys that don't already have the container suffix.
			// This prevents a nasty recursion bug and infinite errors.
			if (IsContainerMode && propertyName.EndsWith(ContainerKeySuffix) == false && TryGetPropertyNameValueWithEnvironmentOverride(propertyName + ContainerKeySuffix, out value))
			{
				if (Logger.IsDebugEnabled)
				{
					Logger.Debug($"Configuration value for '{propertyName}' had container override.");
				}
				return true;
			}

			return TryGetPropertyNameValueWithEnvironmentOverride(propertyName, out value);
		}

		private bool TryGetPropertyNameValueWithEnvironmentOverride(string propertyName, out string value)
		{
			// first try to get the value from the environment - that way they can all be
			// in % variables and still pick up the actual value from a properties configuration for example
			if (AllowEnvironmentVariableOverrides && TryEnvironmentValueOverride(propertyName, out value))
			{
				if (Logger.IsDebugEnabled)
				{
					Logger.Debug($"Configuration value for '{propertyName}' came from environment variable.");
				}
				return true;
			}

			// The lock is re-entrant, so the refresh inside Values can take it again on the same
			// thread.
			lock (ConfigurationLock)
			{
				return Values.TryGetValue(AsKey(propertyName), out value);
			}
		}

		/// <summary>
		/// Sets a property's value in whatever backing storage is being used.
		/// </summary>
		/// <param name="propertyName">Name of the property to change.</param>
		/// <param name="value">New value for the property.</param>
		protected void SetValue(string propertyName, string value)
		{
			lock (ConfigurationLock)
			{
				InnerSetValue(propertyName, value);
				if (Logger.IsDebugEnabled)
				{
					Logger.Debug("Configuration setting value for '" + propertyName + "' to '" + MaskSecretValue(propertyName, value) + "'.");
				}
				// Clears the cache so the next read reloads the value just written from the
				// backing store.
				ResetValues();
			}
		}

		/// <summary>
		/// Sets the property in the holder backing storage. This is used to persist values between loads (like a database when counters are modified).
		/// </summary>
		/// <param name="propertyName">Name of the property in whatever backing storage is being used to change.</param>
		/// <param name="value">New value to set.</param>
		protected virtual void InnerSetValue(string propertyName, string value)
		{
			// Base sources are read-only; only subclasses that persist values override this.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Sets a property in the underlying holder storage.
		/// </summary>
		/// <param name="propertyName">The name of the property to set.</param>
		/// <param name="value">The new value to set for the property.</param>
		protected void SetValue<T>(string propertyName, T value) where T : struct
		{
			lock (ConfigurationLock)
			{
				InnerSetValue(propertyName, value);
				if (Logger.IsDebugEnabled)
				{
					Logger.Debug("Configuration setting value for '" + propertyName + "' to '" + value + "'.");
				}
				ResetValues();
			}
		}

		/// <summary>
		/// Sets the property in the underlying holder. This is used to persist values between loads (i.e. database when counters are modified).  Here in case we need a non-string
		/// based set in the future.
		/// </summary>
		/// <param name="propertyName">Name of the property in whatever backing storage is being used to change.</param>
		/// <param name="value">New value to set.</param>
		protected virtual void InnerSetValue<T>(string propertyName, T value) where T : struct
		{
			throw new NotSupportedException();
		}

		protected void InnerLogAllValues()
		{
			lock (ConfigurationLock)
			{
				List<string> keys = new List<string>(Values.Keys);
				keys.Sort();

				Logger.Info("Source = " + SourceDescription);
				foreach (var key in keys)
				{
					// Values is read twice, but both reads run under the lock, so a refresh cannot
					// happen between them.
					Logger.Info("Key " + key + " = " + MaskSecretValue(key, Values[key]));
				}

				// The container-mode flag is only printed alongside the properties file, since it
				// is static and shared by all instances.
				if (GetType().Equals(typeof(ConfigurationPropertiesConfiguration)))
				{
					Logger.Info($"Key IsContainerMode = {IsContainerMode}");
				}
			}
		}

		protected virtual bool AllowEnvironmentVariableOverrides => false;

		protected virtual string EnvironmentValueOverridePrefix => string.Empty;

		/// <summary>
		/// Try and see if there is an environment variable override for a configuration parameter.
		/// </summary>
		/// <param name="variable">The name of the variable without any prefix.  Cannot be null or empty.</param>
		/// <param name="value">The parameter into which to write the value.</param>
		/// <returns>True if there is an override variable, false otherwise.</returns>
		private bool TryEnvironmentValueOverride(string variable, out string value)
		{
			value = EnvironmentConfiguration.OverrideValue(EnvironmentValueOverridePrefix + variable);

			return !string.IsNullOrEmpty(value);
		}

		/// <summary>
		/// Gets a human readable description of the configuration.  This can be used for debugging, logging, etc.
		/// </summary>
		protected abstract string SourceDescription { get; }
		protected abstract void LoadValues();
	}
}
