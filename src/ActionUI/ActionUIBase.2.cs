using ABBInternal.UiUASAdmin;
using RobotStudio.API.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Windows.Controls;
using System.Windows.Forms;
using ABBInternal.GUISupport;
using Control = System.Windows.Controls.Control;
using IDataErrorInfo = System.ComponentModel.IDataErrorInfo;
using TextBox = System.Windows.Controls.TextBox;

namespace RobotStudio.FleetManagement.Addin.ActionUI
{
    public interface IActionUI
    {
        bool Validate(bool extended);
        Dictionary<string, string> GetActionParameters();
        void SetActionParameters(Dictionary<string, string> dict);
        bool CanReset();
        void Reset();
    }

    /// <summary>
    /// Controller is a separate bit and is not part of All.
    /// </summary>
    [Flags]
    public enum ReplacementScope
    {
        None = 0,
        Global = 1,
        Device = 2,
        All = Global | Device,
        Controller = 4,
    }

    public enum TextBoxValidation
    {
        None,
        NotEmpty,
    }
}
