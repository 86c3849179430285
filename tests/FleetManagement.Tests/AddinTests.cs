/*
 * Tests the add-in's recent device lists, connect view model, recent jobs, filters, history tree
 * and one resource string against real files in a temp folder. The static constructor points the
 * host's local app data there before any test runs. Each test's constructor creates the jobs
 * folder, and Dispose removes every recent list and deletes the temp folder. Device lists are
 * written with DeviceListFile, and their paths are then added to the recent lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ABB.Robotics.RobotStudio;
using ABBInternal.GUISupport;
using RobotStudio.FleetManagement.Addin;
using RobotStudio.FleetManagement.Addin.Connect;
using RobotStudio.FleetManagement.Addin.DeviceLists;
using RobotStudio.FleetManagement.Addin.History;
using RobotStudio.FleetManagement.Addin.Jobs;
using RobotStudio.FleetManagement.Core.DeviceProvider;
using Xunit;

namespace RobotStudio.FleetManagement.Tests
{
	/// <summary>
	/// The add-in's own classes that load without WPF. They keep static state (host options,
	/// recent lists, the jobs folder), so they share one class and run one after another.
	/// </summary>
	public class AddinTests : IDisposable
	{
		private static readonly string _folder = Path.Combine(Path.GetTempPath(), "FleetManagementTests");

		static AddinTests()
		{
			// UndoableFileOperation puts its undo copies under this folder, so they land in the
			// temp folder that Dispose deletes.
			AppConfiguration.LocalAppDataDirectory = _folder;
		}

		public AddinTests()
		{
			Directory.CreateDirectory(RecentJobs.JobsFolder);
		}

		public void Dispose()
		{
			// A copy is enumerated because RemoveList takes entries out of RecentLists while the
			// loop runs.
			foreach (var list in RecentDeviceLists.RecentLists.ToList())
			{
				RecentDeviceLists.RemoveList(list.FullName);
			}
			Directory.Delete(_folder, true);
		}

		private static string WriteDeviceList(string name, params string[] addresses)
		{
			var path = Path.Combine(_folder, name);
			DeviceListFile.Write(path, addresses.Select(a => new DeviceInfo { NetworkAddress = a, SystemName = "System " + a }));
			return path;
		}

		private static string[] RecentPaths()
		{
			return RecentDeviceLists.RecentLists.Select(f => f.FullName).ToArray();
		}

		[Fact]
		public void RecentDeviceLists_AddMovesToFront_RemoveAndCullDrop_KeptInOptions()
		{
			var a = WriteDeviceList("a.dev");
			var b = WriteDeviceList("b.dev");
			var gone = Path.Combine(_folder, "gone.dev");
			// The missing file can still be added. Adding "a" a second time moves it to the front
			// instead of duplicating it, which gives a, b, gone.
			RecentDeviceLists.AddDeviceList(gone);
			RecentDeviceLists.AddDeviceList(a);
			RecentDeviceLists.AddDeviceList(b);
			RecentDeviceLists.AddDeviceList(a);
			Assert.Equal(new[] { a, b, gone }, RecentPaths());

			RecentDeviceLists.RemoveList(b);
			// CullLists drops "gone" because its file does not exist, so only "a" is left once "b"
			// is removed.
			RecentDeviceLists.CullLists();
			Assert.Equal(new[] { a }, RecentPaths());
			// The recent list is also stored as a string array in the host's FleetManagement
			// options.
			Assert.Equal(new[] { a }, (string[])Options.GetValue("FleetManagement", "RecentDeviceLists"));
		}

		[Fact]
		public void ConnectController_LoadsRecentList_CanConnectOnlyWithAddresses()
		{
			RecentDeviceLists.AddDeviceList(WriteDeviceList("cell.dev", "10.0.0.9", "10.0.0.10", " "));
			var vm = new VmConnectController();
			Assert.Equal(new[] { "10.0.0.9", "10.0.0.10", " " }, vm.Devices.Select(d => d.DeviceInfo.NetworkAddress));

			vm.OnUpdateSelection(new DeviceJobModel[0]);
			Assert.False(vm.CanConnect);
			// Selecting all three devices includes the blank address, so connecting is refused.
			// Only the first two have real addresses.
			vm.OnUpdateSelection(vm.Devices.ToArray());
			Assert.False(vm.CanConnect);
			vm.OnUpdateSelection(vm.Devices.Take(2).ToArray());
			Assert.True(vm.CanConnect);

			var unreadable = Path.Combine(_folder, "bad.dev");
			File.WriteAllText(unreadable, "not a device list");
			// An unreadable file gives an empty device list rather than an exception.
			vm.DeviceListPath = unreadable;
			Assert.Empty(vm.Devices);
		}

		[Fact]
		public void RecentJobs_RefreshLeavesRunningOut_CullDropsDeleted()
		{
			var older = Directory.CreateDirectory(Path.Combine(RecentJobs.JobsFolder, "20260101-080000.Backup.Verify"));
			var newer = Directory.CreateDirectory(Path.Combine(RecentJobs.JobsFolder, "20260102-080000.Backup.Execute"));
			var running = Directory.CreateDirectory(Path.Combine(RecentJobs.JobsFolder, "20260103-080000.SetTime.Verify"));
			RecentJobs.RunningJobDirectories.Add(running);
			// The running job is in RunningJobDirectories when the refresh happens, so it is left
			// out. The other two are listed newest first, by their timestamp names.
			RecentJobs.RefreshRecentJobDirectories();
			RecentJobs.RunningJobDirectories.Remove(running);
			Assert.Equal(new[] { newer.Name, older.Name }, RecentJobs.RecentJobDirectories.Select(d => d.Name));

			// Deleting a folder removes it from RecentJobDirectories without another refresh.
			newer.Delete();
			Assert.Equal(new[] { older.Name }, RecentJobs.RecentJobDirectories.Select(d => d.Name));
		}

		[Fact]
		public void Filter_AllIsExclusive_AndCannotBeUnselected()
		{
			var filters = new List<FilterViewModel>();
			var set = new List<string>();
			// The null filter is "All", and the empty one is shown as Resource.FilterEmpty. Each
			// change passes the joined selection text to set.
			filters.AddRange(new[] { null, "a", "" }.Select(f => new FilterViewModel(filters, set.Add, f)));
			filters[0].SetSelected(true);

			filters[1].IsSelected = true;
			filters[2].IsSelected = true;
			Assert.False(filters[0].IsSelected);
			Assert.Equal("a," + Resource.FilterEmpty, set.Last());

			filters[0].IsSelected = true;
			Assert.Equal(new[] { true, false, false }, filters.Select(f => f.IsSelected));
			Assert.Equal(Resource.FilterAll, set.Last());

			// Unselecting "All" is refused, so it stays selected.
			filters[0].IsSelected = false;
			Assert.True(filters[0].IsSelected);
		}

		[Fact]
		public void HistoryTree_FollowsListsAndJobs_GivesSelection()
		{
			var tree = HistoryTreeModel.Instance;
			Assert.Equal(new[] { Resource.RecentDevLists, Resource.RunningJobs, Resource.JobHistory }, tree.Nodes.Select(n => n.Caption));

			RecentDeviceLists.AddDeviceList(WriteDeviceList("other.dev"));
			RecentDeviceLists.AddDeviceList(WriteDeviceList("cell.dev"));
			var job = new DirectoryInfo(Path.Combine(RecentJobs.JobsFolder, "20260101-080000.Backup.Verify"));
			RecentJobs.RunningJobDirectories.Add(job);
			var list = tree.Nodes[0].Children.First();
			// The running node exists only while the job is in RunningJobDirectories.
			var running = tree.Nodes[1].Children.Single();
			RecentJobs.RunningJobDirectories.Remove(job);
			Assert.Empty(tree.Nodes[1].Children);

			// Both nodes are selected, but only the device list's Tag comes back as a selected
			// object.
			list.IsSelected = running.IsSelected = true;
			Assert.Equal(new object[] { list.Tag }, tree.GetSelectedObjects());
			Assert.True(tree.IsDeviceList(list.Tag));
			Assert.False(tree.IsDeviceList(job));
		}

		[Fact]
		public void CouldNotFindController_FormatsTheAddress()
		{
			Assert.Equal("Could not find controller 10.0.0.9", string.Format(Resource.CouldNotFindController, "10.0.0.9"));
		}
	}
}
