using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Infragistics.Documents.RichText;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// The visual of a view's caret: a thin filled bar placed by the caret adornment. Its colour is the editor's
	/// <see cref="XamRichTextEditor.CaretColor"/>, or the foreground when that colour is automatic.
	/// </summary>
	public class RichTextCaretPresenter : Control
	{
		#region Dependency Properties

		// Follows the CaretColor of the editor that hosts the caret.
		private static readonly DependencyProperty CaretColorProperty = DependencyProperty.Register("CaretColor",
			typeof(ColorInfo), typeof(RichTextCaretPresenter),
			new PropertyMetadata(null, OnCaretColorChanged));

		#endregion //Dependency Properties

		#region Constructor

		static RichTextCaretPresenter()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RichTextCaretPresenter), new FrameworkPropertyMetadata(typeof(RichTextCaretPresenter)));
			FocusableProperty.OverrideMetadata(typeof(RichTextCaretPresenter), new FrameworkPropertyMetadata(false));
			IsHitTestVisibleProperty.OverrideMetadata(typeof(RichTextCaretPresenter), new FrameworkPropertyMetadata(false));
		}

		internal RichTextCaretPresenter()
		{
			this.SetBinding(CaretColorProperty, new Binding
			{
				Path = new PropertyPath(XamRichTextEditor.CaretColorProperty),
				RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(XamRichTextEditor), 1),
				Mode = BindingMode.OneWay,
			});
		}

		#endregion //Constructor

		#region Methods

		#region OnCaretColorChanged

		private static void OnCaretColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RichTextCaretPresenter presenter = (RichTextCaretPresenter)d;
			ColorInfo colorInfo = e.NewValue as ColorInfo;
			Color? color = colorInfo != null ? colorInfo.Color : null;

			if (color.HasValue)
			{
				SolidColorBrush brush = new SolidColorBrush(color.Value);
				brush.Freeze();
				presenter.Background = brush;
			}
			else
			{
				// Automatic: the default style paints the caret with the foreground.
				presenter.ClearValue(Control.BackgroundProperty);
			}
		}

		#endregion //OnCaretColorChanged

		#endregion //Methods
	}
}
