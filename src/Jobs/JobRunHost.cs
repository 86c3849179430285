/*
 * Runs a job in a separate JobRunner process and talks to it over named-pipe WCF in both
 * directions. The constructor opens a callback host on one random pipe, starts the runner with a
 * second pipe id, and builds a client channel to it. Run waits until the runner calls Initialized,
 * then sends the actions, parameters, devices and settings. While the job runs, the runner reports
 * each device's result through ReportResult and reads the pause flag through IsPaused. Dispose
 * shuts the runner down and marks any device still scheduled or running in this stage as aborted.
 */
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Diagnostics;
using RobotStudio.FleetManagement.Core.Communication;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using ABBInternal.GUISupport;

namespace RobotStudio.FleetManagement.Addin.Jobs
{
    /// <summary>
    /// Single instance mode is what WCF needs when a ready-made object is passed to ServiceHost.
    /// Single concurrency means callbacks from the runner are handled one at a time.
    /// </summary>
    [ServiceBehavior(
        IncludeExceptionDetailInFaults = true,
        ConcurrencyMode = ConcurrencyMode.Single,
        InstanceContextMode = System.ServiceModel.InstanceContextMode.Single)]
    public class JobRunHost : IWcfJobRunnerHost, IDisposable
    {
        private JobViewModel _model;
        private ServiceHost _callbackHost;
        private IWcfJobRunner _service;
        private bool _serviceRunning = false;
        private bool _disposed = false;

        //Indicates nonvoluntary abort (user has clicked stop button)
        private bool _cancelling = false;

        private ChannelFactory<IWcfJobRunner> _factory;

        private Action<DeviceJobModel> _deviceUpdated;

        private JobExecutionStage _stage;
        public JobRunHost(JobViewModel model,
            JobExecutionStage stage,
            Action<DeviceJobModel> deviceUpdated,
            string rsPath)
        {
            _model = model;
            _stage = stage;
            _deviceUpdated = deviceUpdated;

            // Each pipe name is the first 8 hex digits of a fresh GUID. The id names the runner's
            // endpoint and callbackId names this host's endpoint.
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            string callbackId = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The callback host has to be open before the runner starts, because the runner is
            // given callbackId and calls back to it.
            _callbackHost = new ServiceHost(this, new Uri("net.pipe://localhost/" + callbackId));
            _callbackHost.AddServiceEndpoint(typeof(IWcfJobRunnerHost), new NetNamedPipeBinding(), "JobRunnerHost");
            _callbackHost.Open();

            string exePath = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                @"RobotStudio.FleetManagement.JobRunner.exe");
         
            // The quoted program path, the UI language and both pipe ids are passed on the command
            // line.
            string args = $"\"{rsPath}\" {Options.Language} {id} {callbackId}";
            var process = Process.Start(exePath, args);
            // The 24-hour send timeout lets a long Run call finish without a timeout. Replies may
            // be up to 1,000,000,000 bytes.
            _factory = new ChannelFactory<IWcfJobRunner>(
                    new NetNamedPipeBinding() { SendTimeout = TimeSpan.FromHours(24), MaxReceivedMessageSize = 1000000000 },
                    new EndpointAddress("net.pipe://localhost/" + id + "/JobRunner"));
            _service = _factory.CreateChannel();
        }

        public bool IsCancelling
        {
            get { return _cancelling; }
        }

        public async Task Run()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("JobRunHost");
            }

            foreach (var device in _model.Devices)
            {
                UpdateDeviceStatus(device, _stage, new JobResult(SuccessLevel.Scheduled));
            }

            // Every device shows Scheduled before the wait, so the list updates even while the
            // runner is still starting.
            await WaitForServiceRunning();

            JobParameters parameters = _model.GetJobParameters();

            ActionInfo[] actions = _model.GetActions();

            string jobName = _model.GetJobName();

            // The log folder name is a timestamp, the job name and the stage, joined by dots,
            // under the jobs folder.
            string logDirectory = Path.Combine(
                RecentJobs.JobsFolder,
                $"{DateTime.Now.ToString("yyyyMMdd-HHmmss")}.{jobName}.{_stage}");

            Directory.CreateDirectory(logDirectory);

            _model.SaveJobDescription(Path.Combine(logDirectory, "Job.xml"));
            var templatePath = Path.Combine(AppConfiguration.DataDirectory, "DocumentTemplates", "JobReportTemplate.xlsx");
            if (!File.Exists(templatePath))
            {
                throw new FileNotFoundException($"File not found: {templatePath}");
            }
            // MaxParallelism comes from the ParallelDevices option. SimulatedConnection is true
            // only when the JobsSimulatedConnection app setting equals "true" in any letter case,
            // and false when the setting is missing.
            JobSettings settings = new JobSettings()
            {
                MaxParallelism = (int)Options.GetValue("FleetManagement", "ParallelDevices"),
                LogDirectory = logDirectory,
                ReportTemplatePath = templatePath,
                SimulatedConnection = string.Equals(
                    ConfigurationManager.AppSettings["JobsSimulatedConnection"],
                    "true", StringComparison.OrdinalIgnoreCase),
            };
            var jobDirectoryInfo = new DirectoryInfo(logDirectory);
            try
            {
                // While the job runs, its folder sits at the front of the running-jobs list.
                RecentJobs.RunningJobDirectories.Insert(0, jobDirectoryInfo);
                await _service.Run(
                    _stage,
                    actions,
                    parameters,
                    _model.Devices.Select(d => d.DeviceInfo).ToArray(),
                    settings
                    );
            }
            catch (CommunicationException ex)
            {
                // A communication failure is logged and not rethrown. Other exceptions still pass
                // out of Run once the finally block has run.
                Console.WriteLine(ex.ToString());
                ApplicationLogger.LogException(ex);
            }
            finally
            {
                // Whether the run succeeds or fails, the folder moves from running to recent and
                // becomes the only selected object.
                RecentJobs.RunningJobDirectories.Remove(jobDirectoryInfo);
                RecentJobs.RecentJobDirectories.Insert(0, jobDirectoryInfo);
                ABB.Robotics.RobotStudio.Selection.SelectedObjects.Clear();
                ABB.Robotics.RobotStudio.Selection.SelectedObjects.Add(jobDirectoryInfo);
            }
        }

        private async Task WaitForServiceRunning()
        {
            // 150 passes of 100 ms give the runner about 15 seconds to call Initialized before a
            // TimeoutException is thrown.
            int passes = 0;
            while (passes < 150)
            {
                if (_serviceRunning)
                {
                    return;
                }
                await Task.Delay(100);
                passes++;
            }
            throw new TimeoutException("JobRunner did not start");
        }

        void IWcfJobRunnerHost.Initialized()
        {
            // Run's wait loop watches this flag. Pinging starts only after the runner has reported
            // that it is ready.
            _serviceRunning = true;
            PingServer();
        }


        /// <summary>
        /// Calls Ping every 2 seconds until Dispose sets _disposed. Failed pings are ignored, so
        /// the loop keeps going.
        /// </summary>
        private async void PingServer()
        {
            while (!_disposed)
            {
                await Task.Delay(2000);
                try
                {
                    _service.Ping();
                }
                catch
                { }
            }
        }

        void IWcfJobRunnerHost.Exiting()
        {
        }

        /// <summary>
        /// The result goes to the status for the given stage. For any other stage no status
        /// changes, but the callback still fires.
        /// </summary>
        private void UpdateDeviceStatus(DeviceJobModel device, JobExecutionStage stage, JobResult result )
        {
            switch (stage)
            {
                case JobExecutionStage.Verify:
                    device.VerifyStatus.JobResult = result;
                    break;
                case JobExecutionStage.Execute:
                    device.ExecuteStatus.JobResult = result;
                    break;
            }
            _deviceUpdated.Invoke(device);
        }

        void IWcfJobRunnerHost.ReportResult(JobExecutionStage stage , string networkAddress, JobResult result)
        {
            // The result is matched to the first device with the same network address. A result
            // for an unknown address is ignored.
            var device = _model.Devices.FirstOrDefault(d => d.DeviceInfo.NetworkAddress == networkAddress);
            if (device != null)
            {
                UpdateDeviceStatus(device, stage, result);
            }
        }

        /// <summary>
        /// _cancelling stays true until Dispose, so callers can tell a stop asked for by the user
        /// from a normal end.
        /// </summary>
        public void Cancel()
        {
            _cancelling = true;
            _service.Abort();
        }

        public void Dispose()
        {
            // Clearing these flags ends PingServer's loop and makes any later Run throw
            // ObjectDisposedException.
            _serviceRunning = false;
            _disposed = true;
            try
            {
                _service.Shutdown();
            }
            catch
            {
            }
            // The channel factory and the callback host are aborted, not closed: the runner may be
            // gone, and a close would wait out its timeout or throw on a faulted channel.
            _factory.Abort();
            _callbackHost.Abort();
            _cancelling = false;
            // Only devices still Running or Scheduled in this host's stage become Aborted. Results
            // that are already final are kept.
            switch (_stage)
            {
                case JobExecutionStage.Verify:
                    foreach (var device in _model.Devices.Where(d => (d.VerifyStatus.JobResult.SuccessLevel == SuccessLevel.Running || d.VerifyStatus.JobResult.SuccessLevel == SuccessLevel.Scheduled)))
                    {
                        device.VerifyStatus.JobResult = new JobResult(SuccessLevel.Aborted);
                    }
                    break;
                case JobExecutionStage.Execute:
                    foreach (var device in _model.Devices.Where(d => (d.ExecuteStatus.JobResult.SuccessLevel == SuccessLevel.Running || d.ExecuteStatus.JobResult.SuccessLevel == SuccessLevel.Scheduled)))
                    {
                        device.ExecuteStatus.JobResult = new JobResult(SuccessLevel.Aborted);
                    }
                    break;
            }
        }

        /// <summary>
        /// Set from the UI and returned to the runner through the IWcfJobRunnerHost.IsPaused
        /// callback below.
        /// </summary>
        public bool IsPaused { get; set; }

        bool IWcfJobRunnerHost.IsPaused()
        {
            return IsPaused;
        }
    }
}
