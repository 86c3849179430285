/*
 * Backs parameter editors for actions: each subclass declares its parameters with defaults, and
 * the values live in a string dictionary that is also the WPF data context. The values are seeded
 * from, and written back to, the "FleetManagement" options under a key prefixed with the class
 * name. Validate checks the device-id parameters, then the subclass's ValidateCore, and persists
 * the values only when an extended pass succeeds. Reset and CanReset compare against the recorded
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using ABB.Robotics.RobotStudio.Environment;
using RobotStudio.UI.Controller.Commands;
using RobotStudio.FleetManagement.Core.DeviceProvider;
using RobotStudio.FleetManagement.Core;
using ABB.Robotics.RobotStudio;
using System.Windows.Data;
using RobotStudio.FleetManagement.Core.Irc5;
using RobotStudio.Services.RobApi;

namespace RobotStudio.FleetManagement.Addin.ActionUI
{
	public abstract class ActionUIBase : UserControl, IActionUI
	{
		/// <summary>
		/// Bindings read this dictionary directly, and it raises no change notifications, so code
		/// that edits it must call RefreshBindings.
		/// </summary>
		protected Dictionary<string, string> Parameters { get; private set; }

		private Dictionary<string, string> _parameterDefaults = new Dictionary<string, string>();
		private List<string> _deviceIdParameters = new List<string>();
		private string _optKeyPrefix;

		/// <summary>
		/// Builds the option key prefix from the runtime type name with a trailing "ActionUI"
		/// removed. For example, XyzActionUI gives "Xyz.", so a parameter "Path" is stored as
		/// "Xyz.Path". A name without the suffix is used whole.
		/// </summary>
		protected ActionUIBase()
		{
			Parameters = new Dictionary<string, string>();
			DataContext = Parameters;

			string thisType = GetType().Name;
			if (thisType.EndsWith("ActionUI"))
			{
				thisType = thisType.Substring(0, thisType.Length - "ActionUI".Length);
			}
			_optKeyPrefix = thisType + ".";
		}

		/// <summary>
		/// Call once per key; a second call with the same key throws from Dictionary.Add.
		/// needDeviceId adds the key to the set that Validate checks with TemplateFilter.
		/// </summary>
		protected void DefineParameter(string key, string defaultValue, bool needDeviceId = false)
		{
			string optKey = _optKeyPrefix + key;
			Options.SetDefaultValue("FleetManagement", optKey, defaultValue);
			Parameters[key] = (string)Options.GetValue("FleetManagement", optKey);
			_parameterDefaults.Add(key, defaultValue);
			if (needDeviceId) _deviceIdParameters.Add(key);
		}

		public bool Validate(bool extended)
		{
			foreach (var id in _deviceIdParameters)
			{
				if (!TemplateFilter.ContainsDeviceId(Parameters[id]))
					return false;
			}

			var rv = ValidateCore(extended);
			if (rv && extended)
			{
				foreach(var key in _parameterDefaults.Keys)
				{
					// Writes back every defined key; this throws if a dictionary supplied through
					// SetActionParameters lacks one of them.
					Options.SetValue("FleetManagement", _optKeyPrefix + key, Parameters[key]);
				}
			}

			return rv;
		}

		public virtual bool ValidateCore(bool extended)
		{
			return true;
		}

		public virtual Dictionary<string, string> GetActionParameters()
		{
			return Parameters;
		}

		/// <summary>
		/// Swaps both the dictionary and the data context so bindings target the supplied values;
		/// later Reset, CanReset and Validate act on this dictionary.
		/// </summary>
		public virtual void SetActionParameters(Dictionary<string, string> dict)
		{
			Parameters = dict;
			this.DataContext = dict;
		}

		public virtual bool CanReset()
		{
			foreach (var kv in _parameterDefaults)
			{
				if (Parameters[kv.Key] != kv.Value)
				{
					return true;
				}
			}
			return false;
		}

		public virtual void Reset()
		{
			foreach (var kv in _parameterDefaults)
			{
				Parameters[kv.Key] = kv.Value;
			}

			RefreshBindings();
		}

		/// <summary>
		/// Clearing DataContext and restoring it forces every binding to re-read the dictionary;
		/// assigning the same object alone would not raise a change.
		/// </summary>
		protected void RefreshBindings()
		{
			object x = DataContext;
			DataContext = null;
			DataContext = x;
		}
	}

	/// <summary>
	/// Despite the name, Convert turns a stored string into a bool for the control, and bool.Parse
	/// throws on anything but true or false. ConvertBack writes the invariant "True" or "False".
	/// </summary>
	public class BoolToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return bool.Parse((string)value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return ((bool)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
