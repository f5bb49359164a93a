using System.Windows;

namespace gardaLia
{
    /// <summary>
    /// Debug editor of every engine property, by category, over a CorePropertyEditorVM.
    /// </summary>
    public partial class DebugCorePropertyEditor : Window
    {
        public DebugCorePropertyEditor()
        {
            InitializeComponent();
        }
    }
}
