/*
 * Specializes ListSelectionVM for int choices, passing every constructor argument straight to the
 * base with no extra behavior.
 */
using System.Collections.Generic;

namespace gardaLia.ViewModels
{
    public class IntSelectionVM : ListSelectionVM<int>
    {
        #region Constructor
        public IntSelectionVM(int Input, List<int> Values, string Caption, string ToolTip, string Format) : base(Input, Values, Caption, ToolTip, Format)
        {
        }
        #endregion
    }
}
