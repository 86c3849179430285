/*
 * The values passed between the add-in and the job runner through IWcfJobRunner.Run and
 * IWcfJobRunnerHost.ReportResult: the stage, the actions, the job parameters and settings, and
 * each device's result. The classes are DataContract types, so only members marked DataMember
 * cross the pipe.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RobotStudio.FleetManagement.Core.Communication
{
	public enum JobExecutionStage
	{
		Verify,
		Execute,
	}

	/// <summary>
	/// DeviceJobStatus starts each device's verify and execute result at NotRun.
	/// </summary>
	public enum SuccessLevel
	{
		NotRun,
		Scheduled,
		Running,
		Success,
		Failure,
		Aborted,
	}

	[DataContract]
	public class JobResult
	{
		public JobResult(SuccessLevel successLevel)
		{
			SuccessLevel = successLevel;
		}

		/// <summary>
		/// The private setter still lets DataContractSerializer fill this when a result arrives.
		/// </summary>
		[DataMember]
		public SuccessLevel SuccessLevel { get; private set; }
	}

	[DataContract]
	public class JobSettings
	{
		[DataMember]
		public int MaxParallelism { get; set; }

		[DataMember]
		public string LogDirectory { get; set; }

		[DataMember]
		public string ReportTemplatePath { get; set; }

		[DataMember]
		public bool SimulatedConnection { get; set; }
	}

	/// <summary>
	/// One step of a job: the action id (the panel's class name without "ActionUI") and the
	/// parameters the panel gave.
	/// </summary>
	[DataContract]
	public class ActionInfo
	{
		public ActionInfo(string actionId, Dictionary<string, string> parameters)
		{
			ActionId = actionId;
			Parameters = parameters;
		}

		[DataMember]
		public string ActionId { get; private set; }

		[DataMember]
		public Dictionary<string, string> Parameters { get; private set; }
	}

	[DataContract]
	public class JobParameters
	{
		[DataMember]
		public string ControllerPassword { get; set; }
	}
}
