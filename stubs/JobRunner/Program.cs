// A plain stand-in for the job-runner process that commands the controllers: it serves the
// runner contract to the add-in and reports a result per device, but it reaches no controller.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using RobotStudio.FleetManagement.Core.Communication;
using RobotStudio.FleetManagement.Core.DeviceProvider;

namespace RobotStudio.FleetManagement.JobRunner
{
	/// <summary>
	/// Started by the add-in as <c>"{rsPath}" {language} {id} {callbackId}</c>. It serves
	/// IWcfJobRunner at net.pipe://localhost/{id}/JobRunner, reports Initialized to the add-in at
	/// net.pipe://localhost/{callbackId}/JobRunnerHost and runs until Shutdown.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 4)
			{
				Console.Error.WriteLine("Usage: RobotStudio.FleetManagement.JobRunner.exe \"{rsPath}\" {language} {id} {callbackId}");
				return 1;
			}
			string id = args[2];
			string callbackId = args[3];

			var hostFactory = new ChannelFactory<IWcfJobRunnerHost>(
				new NetNamedPipeBinding(),
				new EndpointAddress("net.pipe://localhost/" + callbackId + "/JobRunnerHost"));
			IWcfJobRunnerHost host = hostFactory.CreateChannel();

			var runner = new Runner(host);
			var serviceHost = new ServiceHost(runner, new Uri("net.pipe://localhost/" + id));
			serviceHost.AddServiceEndpoint(
				typeof(IWcfJobRunner),
				new NetNamedPipeBinding() { MaxReceivedMessageSize = 1000000000 },
				"JobRunner");
			serviceHost.Open();

			host.Initialized();

			runner.ShutdownRequested.WaitOne();

			// Exiting is called here rather than inside Shutdown: the add-in serves callbacks one at
			// a time on its UI thread, which is blocked until Shutdown returns, so a call from
			// inside Shutdown would only wait out its timeout.
			try
			{
				host.Exiting();
			}
			catch (Exception)
			{
			}
			try
			{
				serviceHost.Close();
			}
			catch (Exception)
			{
				serviceHost.Abort();
			}
			hostFactory.Abort();
			return 0;
		}
	}

	/// <summary>
	/// The runner service. One instance serves all calls, and calls may overlap so that Ping and
	/// Abort arrive while Run is in progress.
	/// </summary>
	[ServiceBehavior(
		IncludeExceptionDetailInFaults = true,
		ConcurrencyMode = ConcurrencyMode.Multiple,
		InstanceContextMode = InstanceContextMode.Single)]
	public class Runner : IWcfJobRunner
	{
		private readonly IWcfJobRunnerHost _host;
		private volatile bool _aborted;

		public Runner(IWcfJobRunnerHost host)
		{
			_host = host;
		}

		/// <summary>
		/// Set by Shutdown; the main thread then says Exiting to the add-in and ends the process.
		/// </summary>
		public ManualResetEvent ShutdownRequested { get; } = new ManualResetEvent(false);

		/// <summary>
		/// Works through the devices, at most settings.MaxParallelism (at least 1) at a time. Each
		/// device is reported Running, waits while the add-in is paused, then is reported Success
		/// with a simulated connection and Failure otherwise, since no controller is reached. After
		/// Abort no device is started and unfinished devices get no further report: the add-in
		/// marks its Scheduled and Running devices Aborted when it is disposed.
		/// </summary>
		public Task Run(JobExecutionStage stage, ActionInfo[] actions, JobParameters parameters, DeviceInfo[] devices, JobSettings settings)
		{
			var queue = new ConcurrentQueue<DeviceInfo>(devices);
			SuccessLevel outcome = settings.SimulatedConnection ? SuccessLevel.Success : SuccessLevel.Failure;
			int workers = Math.Max(1, settings.MaxParallelism);
			return Task.WhenAll(Enumerable.Range(0, workers).Select(i => Task.Run(() => RunDevices(stage, queue, outcome))));
		}

		private async Task RunDevices(JobExecutionStage stage, ConcurrentQueue<DeviceInfo> queue, SuccessLevel outcome)
		{
			while (!_aborted && queue.TryDequeue(out DeviceInfo device))
			{
				_host.ReportResult(stage, device.NetworkAddress, new JobResult(SuccessLevel.Running));
				while (_host.IsPaused())
				{
					if (_aborted)
					{
						return;
					}
					await Task.Delay(200);
				}
				if (_aborted)
				{
					return;
				}
				_host.ReportResult(stage, device.NetworkAddress, new JobResult(outcome));
			}
		}

		public void Ping()
		{
			// Nothing to do: this is the add-in's keep-alive and only has to be answered.
		}

		public void Abort()
		{
			_aborted = true;
		}

		/// <summary>
		/// Stops starting devices and lets the main thread end the process once this call returns.
		/// </summary>
		public void Shutdown()
		{
			_aborted = true;
			ShutdownRequested.Set();
		}
	}
}
