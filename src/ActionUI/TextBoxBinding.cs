/*
 * Supplies a text binding that pushes every edit to its source and attaches a validation rule
 * chosen through its Validation property.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace RobotStudio.FleetManagement.Addin.ActionUI
{
    public class TextBoxValidationRule : ValidationRule
    {
        private TextBoxValidation _validation;

        public TextBoxValidationRule(TextBoxValidation v)
        {
            _validation = v;
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // A non-string value becomes null here, so under NotEmpty it fails just as an empty
            // string does; every other case passes.
            var s = value as string;
            switch (_validation)
            {
                case TextBoxValidation.NotEmpty:
                    if (string.IsNullOrEmpty(s))
                    {
                        return new ValidationResult(false, "Ogga");
                    }
                    break;
            }
            return ValidationResult.ValidResult;
        }
    }

    public class TextBoxBinding : Binding
    {
        private TextBoxValidation _validation;
        public TextBoxBinding(string b) : base(b)
        {
            // Updates on each keystroke rather than on focus loss, which is the Binding default
            // for TextBox.Text.
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
        }

        public TextBoxValidation Validation
        {
            set
            {
                _validation = value;
                // Setting Validation replaces any existing rules with a single rule for the new
                // value.
                ValidationRules.Clear();
                ValidationRules.Add(new TextBoxValidationRule(_validation));
            }
            get
            {
                return _validation;
            }
        }
    }
}
