using RobotStudio.FleetManagement.Addin.ActionUI;
using RobotStudio.FleetManagement.Addin.ActionUI.Irc5;
using RobotStudio.FleetManagement.Addin.DeviceLists;
using RobotStudio.FleetManagement.Core.Communication;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace RobotStudio.FleetManagement.Addin.Jobs
{
	/// <summary>
	/// An action the job can run: its panel, or for a step of a multi-action job, a copy of the
	/// panel's parameters.
	/// </summary>
	public class JobActionModel
	{
		public JobActionModel(string name, string id, ActionUIBase actionUIControl, Dictionary<string, string> parameters)
		{
			Name = name;
			Id = id;
			ActionUIControl = actionUIControl;
			Parameters = parameters;
		}

		public string Name { get; private set; }

		/// <summary>
		/// The panel's class name without "ActionUI", which names the action to the job runner.
		/// </summary>
		public string Id { get; private set; }

		public ActionUIBase ActionUIControl { get; private set; }

		public Dictionary<string, string> Parameters { get; private set; }

		public Dictionary<string, string> GetParameters()
		{
			return Parameters ?? ActionUIControl.GetActionParameters();
		}
	}

	/// <summary>
	/// The job of a job window: the device list, the action or the steps of a multi-action job,
	/// and the controller password. With steps, the steps are the job; else the selected action.
	/// </summary>
	public class JobViewModel : DeviceViewModelBase
	{
		private JobActionModel _selectedAction;
		private JobActionModel _selectedMultiJobAction;

		/// <param name="openRecentDeviceList">Start on the most recent device list, if there is one.</param>
		public JobViewModel(bool openRecentDeviceList)
		{
			Actions = new List<JobActionModel>();
			AddAction(new BackupActionUI(), Resource.Backup);
			AddAction(new BackupProgramModulesActionUI(), Resource.BackupProgramModules);
			AddAction(new CompareFolderActionUI(), Resource.CompareFolder);
			AddAction(new ExternalToolActionUI(), Resource.ExternalTool);
			AddAction(new ReadDataActionUI(), Resource.ReadData);
			AddAction(new ReadFileActionUI(), Resource.ReadFile);
			AddAction(new SaveEventLogsActionUI(), Resource.SaveEventLogs);
			AddAction(new SaveSISActionUI(), Resource.SaveSIS);
			AddAction(new SearchEventLogActionUI(), Resource.SearchEventLog);
			AddAction(new SearchRapidDataActionUI(), Resource.SearchRapidData);
			AddAction(new SearchRapidTextActionUI(), Resource.SearchRapidText);
			AddAction(new SetTimeActionUI(), Resource.SetTime);
			AddAction(new SystemInformationActionUI(), Resource.SystemInformation);
			AddAction(new TimeServerActionUI(), Resource.TimeServerAndTimeZone);
			AddAction(new UpdateUasActionUI(), Resource.UpdateUAS);
			AddAction(new WriteFileActionUI(), Resource.WriteFile);
			MultiJobActions = new ObservableCollection<JobActionModel>();

			if (openRecentDeviceList && RecentDeviceLists.RecentLists.Any())
			{
				DeviceListPath = RecentDeviceLists.RecentLists.First().FullName;
			}
		}

		private void AddAction(ActionUIBase actionUI, string name)
		{
			var id = actionUI.GetType().Name;
			Actions.Add(new JobActionModel(name, id.Substring(0, id.Length - "ActionUI".Length), actionUI, null));
		}

		public List<JobActionModel> Actions { get; private set; }

		public JobActionModel SelectedAction
		{
			get
			{
				return _selectedAction;
			}
			set
			{
				_selectedAction = value;
				Notify("SelectedAction");
			}
		}

		public ObservableCollection<JobActionModel> MultiJobActions { get; private set; }

		public JobActionModel SelectedMultiJobAction
		{
			get
			{
				return _selectedMultiJobAction;
			}
			set
			{
				_selectedMultiJobAction = value;
				Notify("SelectedMultiJobAction");
			}
		}

		public string ControllerPassword { get; set; }

		/// <summary>
		/// Adds the selected action as a step, with a copy of its current parameters, once its
		/// panel validates.
		/// </summary>
		public void AddMultiJobAction()
		{
			var action = SelectedAction;
			if (action == null || !action.ActionUIControl.Validate(true))
			{
				return;
			}
			var step = new JobActionModel(action.Name, action.Id, null, new Dictionary<string, string>(action.GetParameters()));
			MultiJobActions.Add(step);
			SelectedMultiJobAction = step;
		}

		public void DeleteSelectedMultiJobAction()
		{
			MultiJobActions.Remove(SelectedMultiJobAction);
		}

		public void MoveSelectedMultiJobActionUp()
		{
			var i = MultiJobActions.IndexOf(SelectedMultiJobAction);
			if (i > 0)
			{
				MultiJobActions.Move(i, i - 1);
			}
		}

		public void MoveSelectedMultiJobActionDown()
		{
			var i = MultiJobActions.IndexOf(SelectedMultiJobAction);
			if (i >= 0 && i < MultiJobActions.Count - 1)
			{
				MultiJobActions.Move(i, i + 1);
			}
		}

		private IEnumerable<JobActionModel> JobActions
		{
			get
			{
				if (MultiJobActions.Any())
				{
					return MultiJobActions;
				}
				return SelectedAction == null ? new JobActionModel[0] : new[] { SelectedAction };
			}
		}

		/// <summary>
		/// A job needs devices, and either steps (validated when added) or a selected action whose
		/// panel validates.
		/// </summary>
		public bool Validate(bool extended)
		{
			if (!Devices.Any())
			{
				return false;
			}
			if (MultiJobActions.Any())
			{
				return true;
			}
			return SelectedAction != null && SelectedAction.ActionUIControl.Validate(extended);
		}

		public ActionInfo[] GetActions()
		{
			return JobActions.Select(a => new ActionInfo(a.Id, a.GetParameters())).ToArray();
		}

		public JobParameters GetJobParameters()
		{
			return new JobParameters { ControllerPassword = ControllerPassword };
		}

		/// <summary>
		/// The ids of the job's actions joined by '+', which is safe in a folder name.
		/// </summary>
		public string GetJobName()
		{
			return string.Join("+", JobActions.Select(a => a.Id));
		}

		/// <summary>
		/// Writes the device list and the actions with their parameters, leaving out the secure
		/// ones (keys starting with "Secure_").
		/// </summary>
		public void SaveJobDescription(string path)
		{
			new XElement("Job",
				new XAttribute("DeviceList", DeviceListPath ?? ""),
				JobActions.Select(a => new XElement("Action",
					new XAttribute("Id", a.Id),
					a.GetParameters().Where(p => !p.Key.StartsWith("Secure_")).Select(p =>
						new XElement("Parameter", new XAttribute("Key", p.Key), new XAttribute("Value", p.Value ?? "")))))).Save(path);
		}
	}
}
