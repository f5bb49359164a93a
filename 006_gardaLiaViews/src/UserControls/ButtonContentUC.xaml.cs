/*
 * Defines a content control for buttons that exposes an icon kind, a text and a tooltip flag as
 * bindable dependency properties; the code-behind itself reads only Text, in ToString.
 */
using gardaLia.Views.Enumerations;

using System.Windows;
using System.Windows.Controls;

namespace gardaLia.Views.UserControls
{
	public partial class ButtonContentUC : UserControl
	{
		#region Properties

		/// <summary>
		/// Registered under a literal name rather than nameof, so the string must stay equal to the
		/// IconType wrapper below for WPF to resolve it; defaults to IconTypes.None.
		/// </summary>
		public static readonly DependencyProperty IconTypeProperty =
			DependencyProperty.Register(
				"IconType",
				typeof(IconTypes),
				typeof(ButtonContentUC),
				new PropertyMetadata(IconTypes.None));

		public IconTypes IconType
		{
			get
			{
				// ReSharper disable once PossibleNullReferenceException
				return (IconTypes)GetValue(IconTypeProperty);
			}

			set
			{
				SetValue(IconTypeProperty, value);
			}
		}

		/// <summary>
		/// Defaults to an empty string, so ToString returns "" rather than null until Text is set,
		/// unless null is assigned explicitly.
		/// </summary>
		public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                nameof(Text),
                typeof(string),
                typeof(ButtonContentUC),
                new PropertyMetadata(""));

        public string Text
        {
            get
			{ 
				// ReSharper disable once PossibleNullReferenceException
				return (string)GetValue(TextProperty); 
			}
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty AutoToolTipProperty =
            DependencyProperty.Register(
                nameof(AutoToolTip),
                typeof(bool),
                typeof(ButtonContentUC),
                new PropertyMetadata(false));

        public bool AutoToolTip
        {
            get
            {
			// ReSharper disable once PossibleNullReferenceException
			return (bool)GetValue(AutoToolTipProperty); 
			}
            set { SetValue(AutoToolTipProperty, value); }
        }

        #endregion Properties

        #region Constructor

        public ButtonContentUC()
        {
            // Loads the control's markup, which must happen before any named element in it is
            // touched.
            InitializeComponent();
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Reports the control by its Text, so code that shows the control as a string gets the
        /// caption.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }

        #endregion Public Methods
    }
}
