/*
 * Adds nothing to StringVM; the constructor passes value, caption and tooltip straight through.
 */
namespace gardaLia.ViewModels
{
    public class StringSingleLineVM : StringVM
    {
        public StringSingleLineVM(string Value, string Caption, string ToolTip)
            : base(Value, Caption, ToolTip)
        {
        }
    }
}
