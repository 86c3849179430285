// Stand-in for the host program's SDK: options, output log, selection and undo, kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ABB.Robotics.RobotStudio
{
	/// <summary>
	/// The host's options by category and key. A stored value wins over the default.
	/// </summary>
	public static class Options
	{
		private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		private static readonly Dictionary<string, object> _defaults = new Dictionary<string, object>
		{
			// The host's own compare tool options, which the add-in's compare panel reads.
			{ "RobotStudio/CompareMainControl.IgnoreComments", false },
			{ "RobotStudio/CompareMainControl.IgnorePersVariables", false },
			{ "RobotStudio/CompareMainControl.IgnoreCase", false },
			{ "RobotStudio/CompareMainControl.IgnoreWhiteSpace", false },
			{ "RobotStudio/CompareMainControl.IgnoreBackInfo", false },
		};

		public static string Language
		{
			get { return System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName; }
		}

		public static object GetValue(string category, string key)
		{
			object value;
			if (_values.TryGetValue(category + "/" + key, out value) || _defaults.TryGetValue(category + "/" + key, out value))
			{
				return value;
			}
			return null;
		}

		public static void SetValue(string category, string key, object value)
		{
			_values[category + "/" + key] = value;
		}

		public static void SetDefaultValue(string category, string key, object value)
		{
			_defaults[category + "/" + key] = value;
		}
	}

	public enum LogMessageSeverity
	{
		Information,
		Warning,
		Error,
	}

	public class LogMessage
	{
		public LogMessage(string text, LogMessageSeverity severity)
		{
			Text = text;
			Severity = severity;
		}

		public string Text { get; private set; }

		public LogMessageSeverity Severity { get; private set; }
	}

	/// <summary>
	/// The host's output window; here the messages go to the console.
	/// </summary>
	public static class Logger
	{
		public static void AddMessage(LogMessage message)
		{
			Console.WriteLine(message.Severity + ": " + message.Text);
		}
	}

	public static class Selection
	{
		public static ObservableCollection<object> SelectedObjects { get; } = new ObservableCollection<object>();
	}
}

namespace ABB.Robotics.RobotStudio.Diagnostics
{
	public static class ApplicationLogger
	{
		public static void LogException(Exception ex)
		{
			Console.Error.WriteLine(ex);
		}
	}
}

namespace ABB.Robotics.RobotStudio.Project
{
	/// <summary>
	/// The host's undo stack; Undo runs the last step pushed and raises Undone.
	/// </summary>
	public static class UndoContext
	{
		private static readonly Stack<Action> _steps = new Stack<Action>();

		public static event EventHandler Undone;

		internal static void Push(Action undo)
		{
			_steps.Push(undo);
		}

		public static void Undo()
		{
			if (_steps.Count > 0)
			{
				_steps.Pop().Invoke();
				Undone?.Invoke(null, EventArgs.Empty);
			}
		}
	}
}
