/*
 * Lets the user build a list of RAPID symbol searches, each with task, module, data type and
 * symbol name, and grow or shrink the list with two hyperlinks. The list is flattened to numbered
 * keys and read back, without the base parameter store. A list of two searches, for instance,
 * gives "NumSearches"="2" plus "1.TaskName" through "2.SymbolName".
 */
namespace RobotStudio.FleetManagement.Addin.ActionUI.Irc5
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Interaction logic for SearchRapidDataActionUI.xaml
    /// </summary>
    public partial class SearchRapidDataActionUI : ActionUIBase
    {
        public SearchRapidDataActionUI()
        {
            // DataContext is set and the first empty search added before InitializeComponent, so
            // the XAML bindings find SearchSpecs when they are created.
            this.DataContext = this;
            this.SearchSpecs = new ObservableCollection<VmSymSearchSpec>();
            this.SearchSpecs.Add(new VmSymSearchSpec());
            this.InitializeComponent();
        }

        public ObservableCollection<VmSymSearchSpec> SearchSpecs { get; private set; }

        /// <summary>
        /// Every search needs task, module and symbol names; DataType may stay empty.
        /// </summary>
        public override bool ValidateCore(bool extended)
        {
            foreach (var vm in this.SearchSpecs)
            {
                if (string.IsNullOrEmpty(vm.TaskName) || string.IsNullOrEmpty(vm.ModuleName) || string.IsNullOrEmpty(vm.SymbolName))
                {
                    return false;
                }
            }

            return true;
        }

        public override void SetActionParameters(Dictionary<string, string> dict)
        {
            string numStr;
            dict.TryGetValue("NumSearches", out numStr);
            int num = 0;
            Int32.TryParse(numStr, out num);
            // A missing, non-numeric or zero count keeps the current list as it is. When the count
            // is positive, every numbered key up to that count must be present, because the
            // dictionary indexer throws on a missing key.
            if (num > 0)
            {
                this.SearchSpecs.Clear();
                for (int i = 0; i < num; i++)
                {
                    VmSymSearchSpec vm = new VmSymSearchSpec();
                    string prefix = (i + 1).ToString() + ".";
                    vm.TaskName = dict[prefix + "TaskName"];
                    vm.ModuleName = dict[prefix + "ModuleName"];
                    vm.DataType = dict[prefix + "DataType"];
                    vm.SymbolName = dict[prefix + "SymbolName"];
                    this.SearchSpecs.Add(vm);
                }
            }
        }

        public override Dictionary<string, string> GetActionParameters()
        {
            // A fresh dictionary is returned, so this UI contributes only the search keys and
            // nothing from the base parameters.
            Dictionary<string, string> dict = new Dictionary<string, string>();

            dict["NumSearches"] = this.SearchSpecs.Count.ToString();
            for (int i = 0; i < this.SearchSpecs.Count; i++)
            {
                var vm = this.SearchSpecs[i];
                // Keys are numbered from 1, matching the prefixes read back in
                // SetActionParameters.
                string prefix = (i + 1).ToString() + ".";

                dict[prefix + "TaskName"] = vm.TaskName;
                dict[prefix + "ModuleName"] = vm.ModuleName;
                dict[prefix + "DataType"] = vm.DataType;
                dict[prefix + "SymbolName"] = vm.SymbolName;
            }

            return dict;
        }

        private void Hyperlink_Add(object sender, RoutedEventArgs e)
        {
            this.SearchSpecs.Add(new VmSymSearchSpec());
        }

        private void Hyperlink_Remove(object sender, RoutedEventArgs e)
        {
            // The last remaining search is never removed, so the list always holds at least one
            // entry.
            if (this.SearchSpecs.Count > 1)
                this.SearchSpecs.Remove(this.SearchSpecs.Last());
        }
    }

    /// <summary>
    /// Viewmodel for Search RapidData action UI. Contains a definition of one symbol search.
    /// </summary>
    public class VmSymSearchSpec
    {
        /// <summary>
        /// All four fields start as empty strings, so the validation and the saved dictionary never
        /// see null from a new search.
        /// </summary>
        public VmSymSearchSpec()
        {
            this.TaskName = "";
            this.ModuleName = "";
            this.DataType = "";
            this.SymbolName = "";
        }

        public string TaskName { get; set; }
        public string ModuleName { get; set; }
        public string DataType { get; set; }
        public string SymbolName { get; set; }
    }
}
