/*
 * Adds nothing to StringVM; its constructor forwards value, caption and tooltip unchanged.
 */
namespace gardaLia.ViewModels
{
    public class StringReadOnlyVM : StringVM
    {
        public StringReadOnlyVM(string Value, string Caption, string ToolTip)
            : base(Value, Caption, ToolTip)
        {
        }
    }
}
