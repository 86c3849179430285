// Stand-in for the host program's SDK (its GUI support library): plain versions of the members
// the add-in calls, so the add-in can run outside the host.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Project;

namespace ABBInternal.GUISupport
{
	public enum FolderType
	{
		MyDocuments,
		Documents,
		Common,
	}

	/// <summary>
	/// The host's folders, on this machine.
	/// </summary>
	public static class AppConfiguration
	{
		public static string UserRobotStudioDirectory
		{
			get { return Path.Combine(GetDocumentFolder(FolderType.MyDocuments, false), "HostUser"); }
		}

		public static string UserProjectDirectory
		{
			get { return Path.Combine(UserRobotStudioDirectory, "Projects"); }
		}

		public static string LocalAppDataDirectory { get; set; } =
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HostUser");

		/// <summary>
		/// The host's data files (DocumentTemplates) lie beside the host's assemblies.
		/// </summary>
		public static string DataDirectory
		{
			get { return Path.GetDirectoryName(typeof(AppConfiguration).Assembly.Location); }
		}

		public static string Bin32Directory
		{
			get { return AppDomain.CurrentDomain.BaseDirectory; }
		}

		public static string GetDocumentFolder(FolderType type, bool create)
		{
			var folder = Environment.GetFolderPath(type == FolderType.Common ?
				Environment.SpecialFolder.CommonDocuments : Environment.SpecialFolder.MyDocuments);
			if (create)
			{
				Directory.CreateDirectory(folder);
			}
			return folder;
		}

		/// <summary>
		/// The folder a file dialog last picked a file of this extension from, else the default.
		/// </summary>
		public static string GetLastUsedPath(string extension, string defaultPath)
		{
			return Options.GetValue("LastUsedPath", extension) as string ?? defaultPath;
		}

		internal static void SetLastUsedPath(string fileName)
		{
			Options.SetValue("LastUsedPath", Path.GetExtension(fileName).TrimStart('.'), Path.GetDirectoryName(fileName));
		}
	}

	public class ShellOpenFileDialog
	{
		private readonly OpenFileDialog _dialog = new OpenFileDialog();

		public string InitialDirectory
		{
			get { return _dialog.InitialDirectory; }
			set { _dialog.InitialDirectory = value; }
		}

		public string Title
		{
			get { return _dialog.Title; }
			set { _dialog.Title = value; }
		}

		public string DefaultFileName
		{
			get { return _dialog.FileName; }
			set { _dialog.FileName = value; }
		}

		public bool MultiSelect
		{
			get { return _dialog.Multiselect; }
			set { _dialog.Multiselect = value; }
		}

		public string FileName
		{
			get { return _dialog.FileName; }
		}

		public void SetFilter(string filter)
		{
			_dialog.Filter = filter;
		}

		/// <summary>
		/// The places go to the dialog's side bar.
		/// </summary>
		public void AddPlaces(params string[] places)
		{
			foreach (var place in places)
			{
				_dialog.CustomPlaces.Add(place);
			}
		}

		public DialogResult ShowDialog(IWin32Window owner = null)
		{
			var result = _dialog.ShowDialog(owner);
			if (result == DialogResult.OK)
			{
				AppConfiguration.SetLastUsedPath(_dialog.FileName);
			}
			return result;
		}
	}

	public class ShellFolderBrowser
	{
		private readonly FolderBrowserDialog _dialog = new FolderBrowserDialog();

		public string SelectedPath
		{
			get { return _dialog.SelectedPath; }
			set { _dialog.SelectedPath = value; }
		}

		public string Title
		{
			get { return _dialog.Description; }
			set { _dialog.Description = value; }
		}

		/// <summary>
		/// The WinForms folder browser has no side bar: the first place is where it starts when
		/// no path is selected.
		/// </summary>
		public void AddPlaces(params string[] places)
		{
			if (string.IsNullOrEmpty(_dialog.SelectedPath) && places.Length > 0)
			{
				_dialog.SelectedPath = places[0];
			}
		}

		public DialogResult ShowDialog(IWin32Window owner)
		{
			return _dialog.ShowDialog(owner);
		}
	}

	public static class ShellTaskDialog
	{
		public static void ShowErrorMessage(string message)
		{
			System.Windows.Forms.MessageBox.Show(message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static DialogResult ShowQuestionYesNo(string question)
		{
			return System.Windows.Forms.MessageBox.Show(question, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
		}
	}

	public class ViewModelBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void Notify(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>
	/// A node of a TreeModel: its caption, the object it stands for, and its children.
	/// </summary>
	public class TreeNode : ViewModelBase
	{
		private bool _isSelected;

		public TreeNode(string caption, object tag)
		{
			Caption = caption;
			Tag = tag;
			Children = new ObservableCollection<TreeNode>();
		}

		public string Caption { get; private set; }

		public object Tag { get; private set; }

		public ObservableCollection<TreeNode> Children { get; private set; }

		public bool IsSelected
		{
			get { return _isSelected; }
			set { _isSelected = value; Notify("IsSelected"); }
		}
	}

	/// <summary>
	/// What a WpfTreeView shows: its top nodes.
	/// </summary>
	public class TreeModel
	{
		public TreeModel()
		{
			Nodes = new ObservableCollection<TreeNode>();
		}

		public ObservableCollection<TreeNode> Nodes { get; private set; }
	}

	/// <summary>
	/// A WPF TreeView that shows a TreeModel; the selected node's IsSelected follows the view.
	/// </summary>
	public class WpfTreeView : System.Windows.Controls.TreeView
	{
		private TreeModel _treeModel;

		public WpfTreeView()
		{
			var template = new HierarchicalDataTemplate(typeof(TreeNode));
			template.ItemsSource = new System.Windows.Data.Binding("Children");
			var text = new FrameworkElementFactory(typeof(TextBlock));
			text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Caption"));
			template.VisualTree = text;
			ItemTemplate = template;

			var style = new Style(typeof(TreeViewItem));
			style.Setters.Add(new Setter(TreeViewItem.IsSelectedProperty, new System.Windows.Data.Binding("IsSelected") { Mode = BindingMode.TwoWay }));
			ItemContainerStyle = style;
		}

		public TreeModel TreeModel
		{
			get { return _treeModel; }
			set { _treeModel = value; ItemsSource = value?.Nodes; }
		}
	}

	/// <summary>
	/// Compares strings with their digit runs taken as numbers, so 10.0.0.9 sorts before 10.0.0.10.
	/// </summary>
	public static class NaturalOrderSorter
	{
		public static int Compare(string a, string b)
		{
			var x = Regex.Split(a ?? "", "([0-9]+)");
			var y = Regex.Split(b ?? "", "([0-9]+)");
			for (int i = 0; i < x.Length && i < y.Length; i++)
			{
				int c;
				// Split puts the digit runs at the odd indexes.
				if (i % 2 == 1)
				{
					var dx = x[i].TrimStart('0');
					var dy = y[i].TrimStart('0');
					c = dx.Length != dy.Length ? dx.Length.CompareTo(dy.Length) : string.CompareOrdinal(dx, dy);
				}
				else
				{
					c = string.Compare(x[i], y[i], StringComparison.CurrentCultureIgnoreCase);
				}
				if (c != 0)
				{
					return c;
				}
			}
			return x.Length.CompareTo(y.Length);
		}
	}

	public static class ReverseNaturalOrderSorter
	{
		public static int Compare(string a, string b)
		{
			return NaturalOrderSorter.Compare(b, a);
		}
	}

	/// <summary>
	/// Deletes files and folders so that the host's undo can bring them back: they are moved to a
	/// folder of their own under the local application data folder.
	/// </summary>
	public static class UndoableFileOperation
	{
		public static void DeleteFiles(IEnumerable<string> files, bool confirm)
		{
			if (confirm && ShellTaskDialog.ShowQuestionYesNo(string.Join(Environment.NewLine, files)) != DialogResult.Yes)
			{
				return;
			}
			var trash = Path.Combine(AppConfiguration.LocalAppDataDirectory, "Undo", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(trash);
			var moved = new List<KeyValuePair<string, string>>();
			foreach (var file in files)
			{
				var target = Path.Combine(trash, moved.Count.ToString());
				if (Directory.Exists(file))
				{
					Directory.Move(file, target);
				}
				else
				{
					File.Move(file, target);
				}
				moved.Add(new KeyValuePair<string, string>(file, target));
			}
			UndoContext.Push(() =>
			{
				foreach (var m in moved)
				{
					if (Directory.Exists(m.Value))
					{
						Directory.Move(m.Value, m.Key);
					}
					else
					{
						File.Move(m.Value, m.Key);
					}
				}
			});
		}
	}
}
