/*
 * Hosts a WPF tree view over the shared HistoryTreeModel inside a Windows Forms control and
 * handles the EditDelete command for it. OnUpdateCommand enables Delete only for a non-empty
 * selection that is all directories or all device lists. OnExecuteCommand then either removes
 * device lists from the recent list, or deletes the selected file system items through an undoable
 * operation and culls recent job folders. Every undo refreshes the recent job directories.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Project;
using ABBInternal.GUISupport;

using RobotStudio.FleetManagement.Addin.DeviceLists;
using RobotStudio.FleetManagement.Addin.Jobs;

namespace RobotStudio.FleetManagement.Addin.History
{
  public class HistoryBrowser : System.Windows.Forms.Integration.ElementHost, IDelayLoadedWindowControl
  {
    private WpfTreeView _treeView;

    public HistoryBrowser()
    {
      _treeView = new WpfTreeView();
      _treeView.TreeModel = HistoryTreeModel.Instance;

      BackColor = System.Drawing.SystemColors.Window;
      Child = _treeView;

      // Refreshing after every undo keeps the recent job directories in step with any folders an
      // undo brings back.
      UndoContext.Undone += new EventHandler(UndoContext_Undone);
    }

    private void UndoContext_Undone(object sender, EventArgs e)
    {
      RecentJobs.RefreshRecentJobDirectories();
    }

    /// <summary>
    /// OnExecuteCommand and OnUpdateCommand react only to this command id.
    /// </summary>
    public string[] GetSubscribedCommands()
    {
      // Support for edit menu delete command
      return new string[] { "EditDelete" };
    }

    public void OnExecuteCommand(ExecuteCommandEventArgs e)
    {
      switch (e.Id)
      {
        case "EditDelete":
          HistoryTreeModel itemModel = (HistoryTreeModel)_treeView.TreeModel;
          IEnumerable<object> itemsToDelete = itemModel.GetSelectedObjects();

          // Check if all selected items are device lists
          if (itemsToDelete.All(s => itemModel.IsDeviceList(s)))
          {
            // Remove recent lists 
            foreach (FileInfo file in itemsToDelete)
            {
              RecentDeviceLists.RemoveList(file.FullName);
            }
          }
          else
          {
            // Delete files and directories (and update the tree appropriately so the nodes are removed)
            IEnumerable<string> files = itemsToDelete.OfType<FileSystemInfo>().Select(fsi => fsi.FullName);
            UndoableFileOperation.DeleteFiles(files, false);

            // Remove recent jobs folders that have been removed.
            RecentJobs.CullRecentJobDirectories();
          }
          break;
      }
    }

    public void OnUpdateCommand(UpdateCommandUIEventArgs e)
    {
      switch (e.Id)
      {
        case "EditDelete":          
          HistoryTreeModel itemModel = (HistoryTreeModel)_treeView.TreeModel;
          List<object> selectedItems = itemModel.GetSelectedObjects().ToList();

          // We can only delete jobs or device lists
          e.Enabled = selectedItems.Any() &&
              (selectedItems.All(s => s is DirectoryInfo) || 
              selectedItems.All(s => itemModel.IsDeviceList(s)));
          break;
      }
    }
  }
}
