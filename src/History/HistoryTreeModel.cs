using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using ABBInternal.GUISupport;

using RobotStudio.FleetManagement.Addin.DeviceLists;
using RobotStudio.FleetManagement.Addin.Jobs;

namespace RobotStudio.FleetManagement.Addin.History
{
  /// <summary>
  /// The history tree: the recent device lists, the running jobs and the job history, each group
  /// following its collection.
  /// </summary>
  public class HistoryTreeModel : TreeModel
  {
    private static HistoryTreeModel _instance;
    private TreeNode _deviceLists;

    private HistoryTreeModel()
    {
      _deviceLists = AddGroup(Resource.RecentDevLists, RecentDeviceLists.RecentLists);
      AddGroup(Resource.RunningJobs, RecentJobs.RunningJobDirectories);
      AddGroup(Resource.JobHistory, RecentJobs.RecentJobDirectories);
    }

    public static HistoryTreeModel Instance
    {
      get { return _instance ?? (_instance = new HistoryTreeModel()); }
    }

    private TreeNode AddGroup<T>(string caption, IList<T> items) where T : FileSystemInfo
    {
      var group = new TreeNode(caption, null);
      Nodes.Add(group);
      Fill(group, items);
      // The sender is read, not the RecentJobs property, since that property culls its
      // collection, which can't change while it raises this event.
      ((INotifyCollectionChanged)items).CollectionChanged += (s, e) => Fill(group, (IList<T>)s);
      return group;
    }

    private static void Fill<T>(TreeNode group, IList<T> items) where T : FileSystemInfo
    {
      group.Children.Clear();
      foreach (var item in items)
      {
        group.Children.Add(new TreeNode(item.Name, item));
      }
    }

    /// <summary>
    /// The files and folders of the selected nodes.
    /// </summary>
    public IEnumerable<object> GetSelectedObjects()
    {
      return Nodes.SelectMany(g => g.Children).Where(n => n.IsSelected).Select(n => n.Tag).ToList();
    }

    public bool IsDeviceList(object item)
    {
      return _deviceLists.Children.Any(n => n.Tag == item);
    }
  }
}
