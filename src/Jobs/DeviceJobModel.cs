using ABBInternal.GUISupport;
using RobotStudio.FleetManagement.Core.Communication;
using RobotStudio.FleetManagement.Core.DeviceProvider;

namespace RobotStudio.FleetManagement.Addin.Jobs
{
	/// <summary>
	/// A device of the job's list with the results of its verify and execute runs.
	/// </summary>
	public class DeviceJobModel
	{
		public DeviceJobModel(DeviceInfo deviceInfo)
		{
			DeviceInfo = deviceInfo;
			VerifyStatus = new DeviceJobStatus();
			ExecuteStatus = new DeviceJobStatus();
		}

		public DeviceInfo DeviceInfo { get; private set; }

		public DeviceJobStatus VerifyStatus { get; private set; }

		public DeviceJobStatus ExecuteStatus { get; private set; }
	}

	/// <summary>
	/// The result of one stage on one device; it starts as not run.
	/// </summary>
	public class DeviceJobStatus : ViewModelBase
	{
		private JobResult _jobResult = new JobResult(SuccessLevel.NotRun);

		public JobResult JobResult
		{
			get
			{
				return _jobResult;
			}
			set
			{
				_jobResult = value;
				Notify("JobResult");
			}
		}
	}
}
