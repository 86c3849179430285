using System.ServiceModel;
using System.Threading.Tasks;
using RobotStudio.FleetManagement.Core.DeviceProvider;

namespace RobotStudio.FleetManagement.Core.Communication
{
	/// <summary>
	/// The job-runner process serves this at net.pipe://localhost/{id}/JobRunner.
	/// </summary>
	[ServiceContract]
	public interface IWcfJobRunner
	{
		[OperationContract]
		Task Run(JobExecutionStage stage, ActionInfo[] actions, JobParameters parameters, DeviceInfo[] devices, JobSettings settings);

		[OperationContract]
		void Ping();

		[OperationContract]
		void Abort();

		[OperationContract]
		void Shutdown();
	}

	/// <summary>
	/// The add-in serves this at net.pipe://localhost/{callbackId}/JobRunnerHost; the runner
	/// calls back through it.
	/// </summary>
	[ServiceContract]
	public interface IWcfJobRunnerHost
	{
		[OperationContract]
		void Initialized();

		[OperationContract]
		void Exiting();

		[OperationContract]
		void ReportResult(JobExecutionStage stage, string networkAddress, JobResult result);

		[OperationContract]
		bool IsPaused();
	}
}
