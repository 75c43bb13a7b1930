// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Text;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A run of text with one set of character settings. '\n' in the text is a line break, '\t' a tab.
	/// </summary>
	public class RunNode : NodeBase
	{
		#region Member Variables

		private string _text;
		private CharacterSettings _settings;

		#endregion //Member Variables

		#region Constructor

		internal RunNode(string text, CharacterSettings settings, string styleId)
			: base(false)
		{
			this._text = text ?? string.Empty;
			this._settings = settings ?? new CharacterSettings();
			this.StyleId = styleId;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>Gets/sets the text of the run.</summary>
		internal string Text
		{
			get { return this._text; }
			set
			{
				this._text = value ?? string.Empty;
				this.OnChanged();
			}
		}

		/// <summary>Returns the local character settings of the run (never null; values not set are null).</summary>
		public CharacterSettings Settings
		{
			get { return this._settings; }
			internal set
			{
				this._settings = value ?? new CharacterSettings();
				this.OnChanged();
			}
		}

		/// <summary>Returns new settings with every value resolved (the defaults for the values not set locally).</summary>
		public CharacterSettings SettingsResolved
		{
			get { return CharacterSettings.Resolve(this._settings); }
		}

		/// <summary>Returns the id of the run's character style (such as "Hyperlink"), or null.</summary>
		public string StyleId { get; internal set; }

		internal override int ContentOffsetCount
		{
			get { return this._text.Length; }
		}

		#endregion //Properties

		#region Methods

		internal override NodeBase CloneNode()
		{
			return new RunNode(this._text, this._settings.Clone(), this.StyleId);
		}

		internal bool HasSameFormatting(RunNode other)
		{
			return other != null && other.StyleId == this.StyleId && other._settings.HasSameValues(this._settings);
		}

		internal override void AppendContentText(StringBuilder sb, int start, int length)
		{
			sb.Append(this._text, start, length);
		}

		#endregion //Methods
	}
}
