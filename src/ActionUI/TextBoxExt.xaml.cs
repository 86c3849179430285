/*
 * Wraps a text box with a drop-down menu that inserts template placeholders and can browse for
 * folders or files. The Text dependency property and the inner box are kept in step in both
 * directions, and changes made through either side revalidate the text against the chosen
 * ReplacementScope. The menu's button group is filled each time it is shown. It lists device and
 * global placeholders and, for controller scope, controller path roots, and browse buttons can be
 * placed at its top. Validation marks the inner box's Tag binding invalid so the error shows on
 * the control.
 */
using ABB.Robotics.RobotStudio.Environment;
using ABBInternal.GUISupport;
using RobotStudio.FleetManagement.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using DW = System.Windows.Forms;

namespace RobotStudio.FleetManagement.Addin.ActionUI
{
    /// <summary>
    /// Interaction logic for TextBoxExt.xaml
    /// </summary>
    public partial class TextBoxExt : UserControl
    {
        string[] _globalReplacements = new string[]
        {
            "{Date}",
            "{Time}"
        };
        /// <summary>
        /// Placeholders offered under device scope; they are listed before the global ones.
        /// </summary>
        string[] _deviceReplacements = new string[]
        {
            "{NetworkAddress}",
            "{ControllerName}",
            "{SystemName}",
            "{SerialNumber}",
            "{ControllerId}",
            "{Comments}",
            "{Group}",
        };
        /// <summary>
        /// Controller path roots; choosing one replaces the whole text instead of inserting at the
        /// caret.
        /// </summary>
        string[] _ctrlPathReplacements = new string[]
        {
            "ctrl:/",
            "{ControllerRoot}",
            "{ControllerRoot}/BACKUP",
            "{SystemHome}",
            "{ControllerTemp}",
        };

        /// <summary>
        /// Binds two ways by default, so a plain binding in XAML writes edits back to the source,
        /// and TextChanged copies outside changes into the inner box.
        /// </summary>
        private static DependencyProperty TextProperty =
            DependencyProperty.Register(nameof(Text),
                typeof(string), typeof(TextBoxExt),
                new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, TextChanged));

        private static DependencyProperty ReplacementsProperty =
            DependencyProperty.Register(nameof(Replacements),
                typeof(ReplacementScope), typeof(TextBoxExt));

        /// <summary>
        /// The menu is built once; its items are supplied by Bg_DisplayCommandGroup each time it is
        /// displayed and acted on by Bg_ExecuteCommand.
        /// </summary>
        public TextBoxExt()
        {
            InitializeComponent();
            MenuPopup = new CommandBarPopup();
            var bg = new CommandBarButtonGroup();
            bg.ExecuteCommand += Bg_ExecuteCommand;
            bg.DisplayCommandGroup += Bg_DisplayCommandGroup;
            MenuPopup.Controls.Add(bg);
        }

        private void Bg_ExecuteCommand(object sender, CommandGroupExecuteCommandEventArgs e)
        {
            // Each item's tag is its own placeholder string, set in Bg_DisplayCommandGroup.
            var text = (string)e.Tag;
            if (_ctrlPathReplacements.Contains(text))
            {
                Text = text;
            }
            else
            {
                // For example, text "Backup_" with the caret at 7 and tag {Date} gives
                // "Backup_{Date}" with the caret at 13. Setting Text pushes the string into the
                // inner box through TextChanged, so the caret is restored afterwards.
                var i = _textBox.CaretIndex;
                Text = Text.Insert(i, text);
                _textBox.CaretIndex = i + text.Length;
            }
        }

        private void Bg_DisplayCommandGroup(object sender, DisplayCommandGroupEventArgs e)
        {
            var replacements = GetReplacements();
            // The Insert header is added only when there is at least one placeholder to list.
            if (replacements.Any())
            {
                e.AddHeader(Resource.MenuHeaderInsert);
            }
            foreach (var r in replacements)
            {
                e.AddItem(r, r);
            }
            if (Replacements.HasFlag(ReplacementScope.Controller))
            {
                e.AddHeader(Resource.MenuHeaderControllerFs);
                foreach (var r in _ctrlPathReplacements)
                {
                    e.AddItem(r, r);
                }
            }
        }

        /// <summary>
        /// Device placeholders come first, then global ones, which sets the menu order.
        /// </summary>
        private IEnumerable<string> GetReplacements()
        {
            var l = new List<string>();
            if (Replacements.HasFlag(ReplacementScope.Device))
            {
                l.AddRange(_deviceReplacements);
            }
            if (Replacements.HasFlag(ReplacementScope.Global))
            {
                l.AddRange(_globalReplacements);
            }
            return l;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ReplacementScope Replacements
        {
            get { return (ReplacementScope)GetValue(ReplacementsProperty); }
            set { SetValue(ReplacementsProperty, value); }
        }

        public CommandBarPopup MenuPopup
        {
            get;
        }

        /// <summary>
        /// Add a button with an action to open a folder browser dialog to select an initial folder
        /// </summary>
        /// <param name="parameter">Name of action parameter</param>
        /// <param name="title">Overrides the default title of the folder browser dialog</param>
        /// <param name="places">Locations for initial navigation targets in the folder navigation</param>
        public CommandBarButton AddFolderBrowseButton(string parameter, string title, params string[] places)
        {
            // Inserting at index 0 puts the newest browse button above earlier ones and above the
            // placeholder group.
            var folderButton = new CommandBarButton(null, Resource.MenuBrowseFolder);
            folderButton.DefaultEnabled = true;
            MenuPopup.Controls.Insert(0, folderButton);
            folderButton.ExecuteCommand += (s, e) =>
            {
                var folderBrowser = new ShellFolderBrowser();
                folderBrowser.AddPlaces(places);
                // The dialog opens at the first existing parent of the current text, as found by
                // TemplateHelper.GetFirstExistingParent.
                var defaultPath = TemplateHelper.GetFirstExistingParent(_textBox.Text);
                folderBrowser.SelectedPath = defaultPath;
                if (title != null)
                {
                    folderBrowser.Title = title;
                }
                if (folderBrowser.ShowDialog(ABB.Robotics.RobotStudio.Environment.UIEnvironment.MainWindow) != DW.DialogResult.OK)
                {
                    return;
                }
                // Writing the inner box raises _textBox_TextChanged, which copies the path into
                // Text and revalidates; cancelling leaves the text unchanged.
                _textBox.Text = folderBrowser.SelectedPath;
            };
            return folderButton;
        }

        /// <summary>
        /// Add a button with an action to open a file browser dialog to select an initial file
        /// </summary>
        /// <param name="parameter">Name of action parameter</param>
        /// <param name="title">Overrides the default title of the file browser dialog</param>
        /// <param name="places">Locations for initial navigation targets in the folder navigation</param>
        public CommandBarButton AddFileBrowseButton(string parameter, string title, params string[] places)
        {
            // Works like AddFolderBrowseButton but shows a file dialog and writes the chosen file
            // name.
            var fileButton = new CommandBarButton(null, Resource.MenuBrowseFile);
            fileButton.DefaultEnabled = true;
            MenuPopup.Controls.Insert(0, fileButton);
            fileButton.ExecuteCommand += (s, e) =>
            {
                var fileBrowser = new ShellOpenFileDialog();
                fileBrowser.AddPlaces(places);
                var defaultPath = TemplateHelper.GetFirstExistingParent(_textBox.Text);
                fileBrowser.InitialDirectory = defaultPath;
                if (title != null)
                {
                    fileBrowser.Title = title;
                }
                if (fileBrowser.ShowDialog(UIEnvironment.MainWindow) != DW.DialogResult.OK)
                {
                    return;
                }
                _textBox.Text = fileBrowser.FileName;
            };
            return fileButton;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Opens the menu at the bottom-left corner of the button, converted to screen
            // coordinates.
            var p = _btn.PointToScreen(new Point(0, _btn.ActualHeight));
            MenuPopup.Show((int)p.X, (int)p.Y);
        }

        /// <summary>
        /// The equality check stops a loop: writing the inner box raises _textBox_TextChanged,
        /// which finds Text already equal and does nothing.
        /// </summary>
        private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (TextBoxExt)d;
            if (ctrl._textBox.Text != ctrl.Text)
            {
                ctrl._textBox.Text = ctrl.Text;
                ctrl.ValidateText();
            }
        }

        /// <summary>
        /// None accepts anything. With the Global flag the text must not contain a device
        /// placeholder; otherwise it must contain one, as judged by
        /// TemplateFilter.ContainsDeviceId.
        /// </summary>
        private bool Validate()
        {
            if (Replacements == ReplacementScope.None)
            {
                return true;
            }
            var c = TemplateFilter.ContainsDeviceId(Text);
            if (Replacements.HasFlag(ReplacementScope.Global))
            {
                return !c;
            }
            else
            {
                return c;
            }
        }

        private void ValidateText()
        {
            // Errors are set on the inner box's Tag binding rather than on its Text binding.
            var b = _textBox.GetBindingExpression(TagProperty);
            if (Validate())
            {
                Validation.ClearInvalid(b);
            }
            else
            {
                Validation.MarkInvalid(b, new ValidationError(new DataErrorValidationRule(), b));
            }
        }

        private void _textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Edits typed into the inner box reach Text here; the check skips changes that
            // TextChanged has just copied in.
            if (_textBox.Text != Text)
            {
                Text = _textBox.Text;
                ValidateText();
            }
        }
    }
}
