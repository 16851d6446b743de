/*
 * An immutable record of one broken rule: its severity, error text, property name and help text.
 * Only Error-level violations make ValidateableBase.IsValid return false; other levels are
 * reported without blocking a save.
 */
namespace SOLLALIO.Framework.Validation
{
    public class RuleViolation
    {
        /// <summary>
        /// This shorter form makes an Error-level violation with empty help text.
        /// </summary>
        public RuleViolation( string errorMessage,
            string propertyName) : this(RuleViolationLevel.Error, errorMessage, propertyName, string.Empty)
        { }

        public RuleViolation(RuleViolationLevel ruleViolationLevel, string errorMessage,
            string propertyName,
            string helpMessage)
        {
            this._ruleViolationLevel = ruleViolationLevel;
            this._errorMessage = errorMessage;
            this._propertyName = propertyName;
            this._helpMessage = helpMessage;
        }

        private string _errorMessage;
        private string _helpMessage;
        private string _propertyName;
        private RuleViolationLevel _ruleViolationLevel;

        public string ErrorMessage
        {
            get { return this._errorMessage; }
        }

        public string HelpMessage
        {
            get { return this._helpMessage; }
        }

        public string PropertyName
        {
            get { return this._propertyName; }
        }

        public RuleViolationLevel RuleViolationLevel
        {
            get { return this._ruleViolationLevel; }
        }
    }
}
