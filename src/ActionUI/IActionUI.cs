/*
 * Declares how an action editor validates input, exchanges parameters as string dictionaries and
 * resets, plus scope and text-box validation enums.
 */
using System;
using System.Collections.Generic;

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

    [Flags]
    public enum ReplacementScope
    {
        None = 0,
        Global = 1,
        Device = 2,
        All = Global | Device,
        /// <summary>
        /// Controller is a separate bit, so All does not include it.
        /// </summary>
        Controller = 4,
    }

    public enum TextBoxValidation
    {
        None,
        NotEmpty,
    }
}
