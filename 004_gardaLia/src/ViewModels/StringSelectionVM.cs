/*
 * Specializes ListSelectionVM for string choices; tooltip and format default to empty strings when
 * omitted, and every argument goes to the base.
 */
using System.Collections.Generic;

namespace gardaLia.ViewModels
{
    public class StringSelectionVM : ListSelectionVM<string>
    {
        #region Constructor
        public StringSelectionVM(string Input, List<string> Values, string Caption, string ToolTip = "", string Format = "") : base(Input, Values, Caption, ToolTip, Format)
        {
        }
        #endregion
    }
}
