using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// The content of the tool tip shown over a hyperlink: the link's tool tip text with a prompt (how to follow the link) below it.
	/// </summary>
	public class HyperlinkToolTipPresenter : Control
	{
		#region Dependency Properties

		/// <summary>
		/// Identifies the <see cref="ToolTipText"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register("ToolTipText",
			typeof(string), typeof(HyperlinkToolTipPresenter), new FrameworkPropertyMetadata(null));

		/// <summary>
		/// Identifies the <see cref="ToolTipPrompt"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ToolTipPromptProperty = DependencyProperty.Register("ToolTipPrompt",
			typeof(string), typeof(HyperlinkToolTipPresenter), new FrameworkPropertyMetadata(null));

		#endregion //Dependency Properties

		#region Constructor

		static HyperlinkToolTipPresenter()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(HyperlinkToolTipPresenter), new FrameworkPropertyMetadata(typeof(HyperlinkToolTipPresenter)));
			FocusableProperty.OverrideMetadata(typeof(HyperlinkToolTipPresenter), new FrameworkPropertyMetadata(false));
		}

		/// <summary>
		/// Initializes a new instance of the HyperlinkToolTipPresenter class.
		/// </summary>
		public HyperlinkToolTipPresenter()
		{
		}

		#endregion //Constructor

		#region Properties

		#region ToolTipPrompt

		/// <summary>
		/// Gets/sets the prompt shown below the tool tip text.
		/// </summary>
		public string ToolTipPrompt
		{
			get { return (string)this.GetValue(ToolTipPromptProperty); }
			set { this.SetValue(ToolTipPromptProperty, value); }
		}

		#endregion //ToolTipPrompt

		#region ToolTipText

		/// <summary>
		/// Gets/sets the tool tip text of the hyperlink.
		/// </summary>
		public string ToolTipText
		{
			get { return (string)this.GetValue(ToolTipTextProperty); }
			set { this.SetValue(ToolTipTextProperty, value); }
		}

		#endregion //ToolTipText

		#endregion //Properties
	}
}
