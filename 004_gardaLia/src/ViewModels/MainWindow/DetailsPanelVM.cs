using System.Collections.Generic;

namespace gardaLia.ViewModels.MainWindow
{
    /// <summary>
    /// A View Model for DetailsPanels
    /// </summary>
    public class DetailsPanelVM : ValidatableVM
    {
        /// <summary>
        /// Create a new instance of DetailsPanelVM
        /// </summary>
        public DetailsPanelVM() : base(new string[0]) { }

        /// <summary>
        /// Create a new instance of DetailsPanelVM
        /// </summary>
        public DetailsPanelVM(IEnumerable<string> propertyNames) : base(propertyNames) { }

        /// <summary>
        /// No properties are validated for this class, they are inherently valid
        /// </summary>
        /// <param name="propertyName">The name of the property that changed</param>
        protected override bool IsPropertyValid(string propertyName)
        {
            // DetailsPanelVM validates nothing; subclasses that pass property names must override
            // this and GetErrorMessage for those names.
            return true;
        }

        /// <summary>
        /// No properties are validated for this class, there is no error message
        /// </summary>
        /// <param name="propertyName">The name of the property that changed</param>
        protected override string GetErrorMessage(string propertyName)
        {
            // An empty message means no error; EditBlockedContactDetailsPanelVM relies on this
            // through string.IsNullOrEmpty.
            return string.Empty;
        }
    }
}
