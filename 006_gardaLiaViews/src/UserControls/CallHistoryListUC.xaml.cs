/*
 * Declares a user control for a call-history list whose behaviour is set from outside through
 * three bindable dependency properties: a context-menu flag, a multi-select flag and an item
 * template selector. The code-behind only registers these properties and loads the markup; it has
 * no event handlers or state of its own, so any change in how they act belongs to whatever binds
 * them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace gardaLia.Views.UserControls
{
	public partial class CallHistoryListUC : UserControl
	{
		#region Public Properties

		/// <summary>
		/// Defaults to false, so context menus are off unless a host sets this.
		/// </summary>
		public static readonly DependencyProperty ShowContextMenusProperty =
            DependencyProperty.Register(
                nameof(ShowContextMenus),
                typeof(bool),
                typeof(CallHistoryListUC),
                new PropertyMetadata(false));

        public bool ShowContextMenus
        {
            get { return (bool)GetValue(ShowContextMenusProperty); }
            set { SetValue(ShowContextMenusProperty, value); }
        }

        /// <summary>
        /// Defaults to false, so a host must opt in to multiple selection.
        /// </summary>
        public static readonly DependencyProperty AllowMultiSelectProperty =
            DependencyProperty.Register(
                nameof(AllowMultiSelect),
                typeof(bool),
                typeof(CallHistoryListUC),
                new PropertyMetadata(false));

        public bool AllowMultiSelect
        {
            get { return (bool)GetValue(AllowMultiSelectProperty); }
            set { SetValue(AllowMultiSelectProperty, value); }
        }

        /// <summary>
        /// Holds a template selector supplied by the host; the default is null.
        /// </summary>
        public static readonly DependencyProperty ItemDataTemplateSelectorProperty =
            DependencyProperty.Register(
                nameof(ItemDataTemplateSelector),
                typeof(DataTemplateSelector),
                typeof(CallHistoryListUC),
                new PropertyMetadata(null));

        public DataTemplateSelector ItemDataTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ItemDataTemplateSelectorProperty); }
            set { SetValue(ItemDataTemplateSelectorProperty, value); }
        }

        #endregion Public Properties

        #region Constructor
        /// <summary>
        /// Loads the control's markup before any of its elements are used.
        /// </summary>
        public CallHistoryListUC()
        {
            InitializeComponent();
        }

        #endregion Constructor
	}
}
