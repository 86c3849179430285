// Stand-in for the host program's SDK (its user interface environment): commands, a context
// menu, document and tool windows, and a plain main window that shows them, so the add-in can run
// outside the host.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio.Project;

namespace ABB.Robotics.RobotStudio.Environment
{
	public class ExecuteCommandEventArgs : EventArgs
	{
		public ExecuteCommandEventArgs(string id)
		{
			Id = id;
		}

		public string Id { get; private set; }

		/// <summary>
		/// A command that goes on after its handler returns sets the task here.
		/// </summary>
		public Task CompletionTask { get; set; }
	}

	public class UpdateCommandUIEventArgs : EventArgs
	{
		public UpdateCommandUIEventArgs(string id, bool enabled)
		{
			Id = id;
			Enabled = enabled;
		}

		public string Id { get; private set; }

		public bool Enabled { get; set; }
	}

	public class TrackCommandBarControlEventArgs : EventArgs
	{
		public TrackCommandBarControlEventArgs(string id)
		{
			Id = id;
		}

		public string Id { get; private set; }

		public string DisabledReason { get; set; }
	}

	public class CommandGroupExecuteCommandEventArgs : EventArgs
	{
		public CommandGroupExecuteCommandEventArgs(object tag)
		{
			Tag = tag;
		}

		public object Tag { get; private set; }
	}

	/// <summary>
	/// Collects the headers and items a button group shows; an item with a null tag is a header.
	/// </summary>
	public class DisplayCommandGroupEventArgs : EventArgs
	{
		internal List<KeyValuePair<string, object>> Items { get; } = new List<KeyValuePair<string, object>>();

		public void AddHeader(string caption)
		{
			Items.Add(new KeyValuePair<string, object>(caption, null));
		}

		public void AddItem(string caption, object tag)
		{
			Items.Add(new KeyValuePair<string, object>(caption, tag));
		}
	}

	public delegate void ExecuteCommandEventHandler(object sender, ExecuteCommandEventArgs e);
	public delegate void UpdateCommandUIEventHandler(object sender, UpdateCommandUIEventArgs e);
	public delegate void TrackCommandBarControlEventHandler(object sender, TrackCommandBarControlEventArgs e);

	public abstract class CommandBarControl
	{
		internal abstract IEnumerable<ToolStripItem> CreateMenuItems();
	}

	/// <summary>
	/// A command; buttons with an id are registered and found again with FromID.
	/// </summary>
	public class CommandBarButton : CommandBarControl
	{
		private static readonly Dictionary<string, CommandBarButton> _buttons = new Dictionary<string, CommandBarButton>();

		public CommandBarButton(string id, string caption)
		{
			Id = id;
			Caption = caption;
			if (id != null)
			{
				_buttons[id] = this;
			}
		}

		public string Id { get; private set; }

		public string Caption { get; private set; }

		public bool DefaultEnabled { get; set; }

		public event ExecuteCommandEventHandler ExecuteCommand;
		public event UpdateCommandUIEventHandler UpdateCommandUI;
		public event TrackCommandBarControlEventHandler TrackCommandBarControl;

		internal static IEnumerable<CommandBarButton> All
		{
			get { return _buttons.Values; }
		}

		public static CommandBarButton FromID(string id)
		{
			return _buttons[id];
		}

		/// <summary>
		/// Runs the handlers, then the windows whose control subscribes to the command.
		/// </summary>
		public void Execute()
		{
			var e = new ExecuteCommandEventArgs(Id);
			ExecuteCommand?.Invoke(this, e);
			foreach (var control in UIEnvironment.SubscribedControls(Id))
			{
				control.OnExecuteCommand(e);
			}
			e.CompletionTask?.ContinueWith(t => Diagnostics.ApplicationLogger.LogException(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
		}

		internal bool IsEnabled()
		{
			var e = new UpdateCommandUIEventArgs(Id, DefaultEnabled);
			UpdateCommandUI?.Invoke(this, e);
			foreach (var control in UIEnvironment.SubscribedControls(Id))
			{
				control.OnUpdateCommand(e);
			}
			return e.Enabled;
		}

		internal string GetDisabledReason()
		{
			var e = new TrackCommandBarControlEventArgs(Id);
			TrackCommandBarControl?.Invoke(this, e);
			return e.DisabledReason;
		}

		internal override IEnumerable<ToolStripItem> CreateMenuItems()
		{
			var item = new ToolStripMenuItem(Caption) { Enabled = IsEnabled() };
			item.Click += (s, e) => Execute();
			yield return item;
		}
	}

	/// <summary>
	/// A group of menu items made when the menu opens; picking one raises ExecuteCommand with
	/// its tag.
	/// </summary>
	public class CommandBarButtonGroup : CommandBarControl
	{
		public event EventHandler<CommandGroupExecuteCommandEventArgs> ExecuteCommand;
		public event EventHandler<DisplayCommandGroupEventArgs> DisplayCommandGroup;

		internal override IEnumerable<ToolStripItem> CreateMenuItems()
		{
			var e = new DisplayCommandGroupEventArgs();
			DisplayCommandGroup?.Invoke(this, e);
			foreach (var entry in e.Items)
			{
				if (entry.Value == null)
				{
					yield return new ToolStripLabel(entry.Key) { Font = new Font(SystemFonts.MenuFont, FontStyle.Bold) };
				}
				else
				{
					var tag = entry.Value;
					var item = new ToolStripMenuItem(entry.Key);
					item.Click += (s, a) => ExecuteCommand?.Invoke(this, new CommandGroupExecuteCommandEventArgs(tag));
					yield return item;
				}
			}
		}
	}

	public class CommandBarPopup
	{
		public List<CommandBarControl> Controls { get; } = new List<CommandBarControl>();

		/// <summary>
		/// Shows the controls as a context menu at a point on the screen.
		/// </summary>
		public void Show(int x, int y)
		{
			var menu = new ContextMenuStrip();
			foreach (var control in Controls)
			{
				menu.Items.AddRange(control.CreateMenuItems().ToArray());
			}
			menu.Show(new Point(x, y));
		}
	}

	/// <summary>
	/// A window control that takes host commands such as EditDelete.
	/// </summary>
	public interface IDelayLoadedWindowControl
	{
		string[] GetSubscribedCommands();
		void OnExecuteCommand(ExecuteCommandEventArgs e);
		void OnUpdateCommand(UpdateCommandUIEventArgs e);
	}

	public class Window
	{
		public Control Control { get; set; }

		public string Caption { get; set; }

		/// <summary>
		/// Raised after the window is closed and removed from the host.
		/// </summary>
		public event EventHandler Closed;

		internal void OnClosed()
		{
			Closed?.Invoke(this, EventArgs.Empty);
		}
	}

	public class DocumentWindow : Window
	{
		/// <summary>
		/// A locked window can't be closed.
		/// </summary>
		public bool Locked { get; set; }
	}

	public class ToolWindow : Window
	{
		public ToolWindow(Control control, string caption)
		{
			Control = control;
			Caption = caption;
		}
	}

	public class StatusBar
	{
		internal ToolStripStatusLabel Label { get; } = new ToolStripStatusLabel();

		public string Text
		{
			get { return Label.Text; }
			set { Label.Text = value; }
		}
	}

	public static class ProgressPane
	{
		internal static ToolStripProgressBar Bar { get; } = new ToolStripProgressBar { Visible = false };

		public static void SetupProgressBar(string caption, bool marquee)
		{
			Bar.Style = marquee ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks;
			Bar.ToolTipText = caption;
			Bar.Visible = true;
		}

		public static void RemoveProgressBar()
		{
			Bar.Visible = false;
		}
	}

	/// <summary>
	/// The host's main window: a tool bar with every command, a tab for each window, and a
	/// status bar. The host's own commands EditDelete and EditUndo are made here.
	/// </summary>
	public static class UIEnvironment
	{
		private static Form _mainWindow;
		private static TabControl _tabs;

		static UIEnvironment()
		{
			new CommandBarButton("EditDelete", "Delete");
			new CommandBarButton("EditUndo", "Undo") { DefaultEnabled = true }.ExecuteCommand += (s, e) => UndoContext.Undo();
			Windows.CollectionChanged += (s, e) => UpdateTabs();
		}

		public static ObservableCollection<Window> Windows { get; } = new ObservableCollection<Window>();

		public static StatusBar StatusBar { get; } = new StatusBar();

		/// <summary>
		/// The window of the selected tab, or null when that is not a document window.
		/// </summary>
		public static DocumentWindow ActiveDocumentWindow
		{
			get { return _tabs?.SelectedTab?.Tag as DocumentWindow; }
		}

		public static Form MainWindow
		{
			get
			{
				if (_mainWindow == null)
				{
					CreateMainWindow();
				}
				return _mainWindow;
			}
		}

		internal static IEnumerable<IDelayLoadedWindowControl> SubscribedControls(string id)
		{
			return Windows.Select(w => w.Control).OfType<IDelayLoadedWindowControl>()
				.Where(c => c.GetSubscribedCommands().Contains(id)).ToList();
		}

		private static void CreateMainWindow()
		{
			_mainWindow = new Form { Text = "Host", Width = 1200, Height = 800 };
			_tabs = new TabControl { Dock = DockStyle.Fill };
			var toolBar = new ToolStrip { Dock = DockStyle.Top };
			var statusStrip = new StatusStrip();
			statusStrip.Items.Add(StatusBar.Label);
			statusStrip.Items.Add(ProgressPane.Bar);
			var close = new ToolStripButton("Close window");
			close.Click += (s, e) => CloseSelectedWindow();
			toolBar.Items.Add(close);
			_mainWindow.Controls.Add(_tabs);
			_mainWindow.Controls.Add(toolBar);
			_mainWindow.Controls.Add(statusStrip);

			// Like the host's ribbon, the tool bar asks every command whether it is enabled when
			// the application is idle.
			Application.Idle += (s, e) =>
			{
				foreach (var button in CommandBarButton.All.Where(b => b.Caption != null))
				{
					var item = toolBar.Items.OfType<ToolStripButton>().FirstOrDefault(i => i.Tag == button);
					if (item == null)
					{
						item = new ToolStripButton(button.Caption) { Tag = button };
						item.Click += (o, a) => button.Execute();
						toolBar.Items.Add(item);
					}
					item.Enabled = button.IsEnabled();
					item.ToolTipText = item.Enabled ? button.Caption : button.GetDisabledReason() ?? button.Caption;
				}
			};
			UpdateTabs();
		}

		private static void CloseSelectedWindow()
		{
			var window = _tabs.SelectedTab?.Tag as Window;
			if (window != null && !(window is DocumentWindow && ((DocumentWindow)window).Locked))
			{
				Windows.Remove(window);
				window.OnClosed();
			}
		}

		private static void UpdateTabs()
		{
			if (_tabs == null)
			{
				return;
			}
			foreach (var tab in _tabs.TabPages.Cast<TabPage>().Where(t => !Windows.Contains(t.Tag)).ToList())
			{
				_tabs.TabPages.Remove(tab);
			}
			foreach (var window in Windows.Where(w => !_tabs.TabPages.Cast<TabPage>().Any(t => t.Tag == w)))
			{
				var tab = new TabPage(window.Caption) { Tag = window };
				window.Control.Dock = DockStyle.Fill;
				tab.Controls.Add(window.Control);
				_tabs.TabPages.Add(tab);
				_tabs.SelectedTab = tab;
			}
		}
	}
}
