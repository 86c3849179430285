/*
 * Hosts the job editor's code-behind: a user control whose buttons, password box and file picker
 * hand user input to the JobViewModel found in DataContext. Most handlers cast DataContext and do
 * nothing when it is not a JobViewModel. The device list button opens a file dialog and stores the
 * chosen path, and the Reset button reaches the selected action's own UI control. A BindableChild
 * attached property lets XAML bind the content of a Decorator.
 */
using ABBInternal.GUISupport;
using RobotStudio.FleetManagement.Addin.ActionUI;
using RobotStudio.FleetManagement.Addin.DeviceLists;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace RobotStudio.FleetManagement.Addin.Jobs
{
    /// <summary>
    /// Interaction logic for JobControl.xaml
    /// </summary>
    public partial class JobControl : UserControl
    {
        public JobControl()
        {
            InitializeComponent();
            // The drop-down list of actions is made half again as tall as its default. A limit of
            // 300 becomes 450.
            _actionCombo.MaxDropDownHeight *= 1.5;
        }

        #region Bindable Child
        // A dependency property to allow binding of an element.Child value
        public static readonly DependencyProperty BindableChildProperty =
            DependencyProperty.RegisterAttached("BindableChild",
                typeof(UIElement), typeof(JobControl),
                new UIPropertyMetadata(null, BindableChildPropertyChanged));

        /// <summary>
        /// Getter for the attached property. XAML binding reads the value through this method and
        /// BindableChildProperty.
        /// </summary>
        public static UIElement GetBindableChild(DependencyObject obj)
        {
            return (UIElement)obj.GetValue(BindableChildProperty);
        }

        /// <summary>
        /// Setting the value through here raises BindableChildPropertyChanged, which moves the
        /// element into the Decorator.
        /// </summary>
        public static void SetBindableChild(DependencyObject obj, UIElement value)
        {
            obj.SetValue(BindableChildProperty, value);
        }

        // When the UIElement is set, assign the underlying appropriate value of the neighboring Decorator.Child
        private static void BindableChildPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            // The attached property is meant for a Decorator such as a Border. The new element
            // becomes its single child and replaces whatever child it had before.
            Decorator d = sender as Decorator;
            d.Child = (UIElement)e.NewValue;
        }
        #endregion Bindable Child

        /// <summary>
        /// Gives outside code the device ListView declared in the XAML.
        /// </summary>
        public ListView DeviceList
        {
            get
            {
                return _deviceList;
            }
        }



        private void CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        private void DeviceListButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ShellOpenFileDialog dialog = new ShellOpenFileDialog();
            // Starts in the folder last used for xlsx files, or in the user project folder if none
            // has been used yet.
            dialog.InitialDirectory = AppConfiguration.GetLastUsedPath("xlsx", AppConfiguration.UserProjectDirectory);
            dialog.AddPlaces(new string[] { AppConfiguration.UserProjectDirectory });
            dialog.SetFilter(Resource.DeviceListFilter);
            dialog.Title = Resource.SelectDeviceList;
            // If the model already has a device list, the dialog opens on that file's folder and
            // name. An exception in this block is ignored, so the dialog still opens with the
            // defaults above.
            try
            {
                JobViewModel model = this.DataContext as JobViewModel;
                if (!string.IsNullOrEmpty(model.DeviceListPath))
                {
                    dialog.InitialDirectory = Path.GetDirectoryName(model.DeviceListPath);
                    dialog.DefaultFileName = Path.GetFileName(model.DeviceListPath);
                }
            }
            catch
            {
            }

            // Cancelling the dialog returns here and leaves the model's path as it was.
            var result = dialog.ShowDialog();
            if( result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            // The file goes on the recent device lists first, and only then is it assigned to the
            // model.
            RecentDeviceLists.AddDeviceList(dialog.FileName);
            ((JobViewModel)this.DataContext).DeviceListPath = dialog.FileName;
        }

        /// <summary>
        /// WPF's PasswordBox.Password cannot be bound, so each change is copied into the view model
        /// by hand.
        /// </summary>
        private void _passwordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            ((JobViewModel)this.DataContext).ControllerPassword = _passwordBox.Password;
        }

        /// <summary>
        /// This handler and the three below pass the list editing to the view model, which works on
        /// the selected multi-job action.
        /// </summary>
        private void ButtonAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var viewModel = this.DataContext as JobViewModel;
            if (viewModel != null)
            {
                viewModel.AddMultiJobAction();
            }
        }

        private void ButtonDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var viewModel = this.DataContext as JobViewModel;
            if (viewModel != null)
            {
                viewModel.DeleteSelectedMultiJobAction();
            }
        }

        private void ButtonUp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var viewModel = this.DataContext as JobViewModel;
            if (viewModel != null)
            {
                viewModel.MoveSelectedMultiJobActionUp();
            }
        }

        private void ButtonDown_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var viewModel = this.DataContext as JobViewModel;
            if (viewModel != null)
            {
                viewModel.MoveSelectedMultiJobActionDown();
            }
        }

        private void Reset_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var viewModel = this.DataContext as JobViewModel;
            // The null-conditional chain gives null when there is no model, no selected action, or
            // a control that does not implement IActionUI. In each of those cases Reset does
            // nothing.
            var actionUI = (viewModel?.SelectedAction?.ActionUIControl) as IActionUI;
            if (actionUI != null)
            {
                actionUI.Reset();
            }
        }
    }
}
