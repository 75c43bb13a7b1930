// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Text;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A paragraph: a list prefix (list paragraphs only), runs, hyperlinks and images, and an end mark (the cell mark when it is the
	/// last paragraph of a table cell).
	/// </summary>
	public class ParagraphNode : NodeBase
	{
		#region Member Variables

		internal const int MaxListLevel = 8;

		private ParagraphSettings _settings = new ParagraphSettings();
		private ParagraphListStyle _listStyle;
		private int _listLevel;

		#endregion //Member Variables

		#region Constructor

		internal ParagraphNode()
			: base(true)
		{
		}

		#endregion //Constructor

		#region Properties

		/// <summary>Returns true when the paragraph holds content (runs, hyperlinks or images).</summary>
		public bool HasChildNodes
		{
			get { return this.ChildCount > 0; }
		}

		/// <summary>Returns the zero-based level of the paragraph in its list.</summary>
		public int ListLevel
		{
			get { return this._listLevel; }
			internal set
			{
				this._listLevel = System.Math.Max(0, System.Math.Min(MaxListLevel, value));
				this.OnChanged();
			}
		}

		/// <summary>Gets/sets the list the paragraph belongs to; a list paragraph has a prefix of one offset.</summary>
		internal ParagraphListStyle ListStyle
		{
			get { return this._listStyle; }
			set
			{
				this._listStyle = value;
				this.OnChanged();
			}
		}

		/// <summary>
		/// Returns the 1-based number of the paragraph among the preceding list paragraphs of the same level and style (a paragraph
		/// of a lower level or a non-list block ends the count); 0 when not in a list.
		/// </summary>
		internal int ListNumber
		{
			get
			{
				if (this._listStyle == ParagraphListStyle.None)
					return 0;

				int number = 1;
				NodeBase parent = this.Parent;

				if (parent == null)
					return number;

				for (int i = parent.IndexOfChild(this) - 1; i >= 0; i--)
				{
					ParagraphNode previous = parent.GetChild(i) as ParagraphNode;

					if (previous == null || previous._listStyle == ParagraphListStyle.None || previous._listLevel < this._listLevel)
						break;

					if (previous._listLevel == this._listLevel && previous._listStyle == this._listStyle)
						number++;
				}

				return number;
			}
		}

		/// <summary>Returns the text shown for the list prefix (a bullet or a number such as "1.", "a.", "i."); empty when not in a list.</summary>
		internal string ListPrefixText
		{
			get
			{
				switch (this._listStyle)
				{
					case ParagraphListStyle.Bullet:
						return new[] { "\u2022", "\u25E6", "\u25AA" }[this._listLevel % 3];
					case ParagraphListStyle.Number:
						return FormatNumber(this.ListNumber, this._listLevel % 3) + ".";
					default:
						return string.Empty;
				}
			}
		}

		/// <summary>Gets/sets the local settings of the paragraph (never null).</summary>
		internal ParagraphSettings Settings
		{
			get { return this._settings; }
			set
			{
				this._settings = value ?? new ParagraphSettings();
				this.OnChanged();
			}
		}

		/// <summary>
		/// Returns the settings with defaults for the values not set (alignment Left, indent and spacing 0).
		/// </summary>
		internal ParagraphSettings SettingsResolved
		{
			get
			{
				ParagraphSettings resolved = new ParagraphSettings
				{
					ParagraphAlignment = RichText.ParagraphAlignment.Left,
					LeftIndent = default(Extent),
					SpacingBefore = default(Extent),
					SpacingAfter = default(Extent)
				};

				resolved.MergeFrom(this._settings);
				return resolved;
			}
		}

		/// <summary>
		/// Gets/sets the character settings of the paragraph mark: those of text typed into the paragraph when it is empty.
		/// </summary>
		internal CharacterSettings MarkSettings { get; set; }

		/// <summary>Returns true when the end mark of the paragraph is a cell mark.</summary>
		internal bool IsLastInCell
		{
			get
			{
				TableCellNode cell = this.Parent as TableCellNode;
				return cell != null && cell.GetChild(cell.ChildCount - 1) == this;
			}
		}

		/// <inheritdoc/>
		public override int PrefixOffsetCount
		{
			get { return this._listStyle != ParagraphListStyle.None ? 1 : 0; }
		}

		internal override int EndMarkOffsetCount
		{
			get { return 1; }
		}

		internal override char EndMarkCharacter
		{
			get { return this.IsLastInCell ? CellMarkCharacter : ParagraphMarkCharacter; }
		}

		#endregion //Properties

		#region Methods

		internal override NodeBase CloneNode()
		{
			ParagraphNode clone = this.CloneEmpty();
			this.CloneChildrenTo(clone);
			return clone;
		}

		/// <summary>
		/// Returns a paragraph with the same settings and list membership but no content.
		/// </summary>
		internal ParagraphNode CloneEmpty()
		{
			ParagraphNode clone = new ParagraphNode();
			clone._settings = this._settings.Clone();
			clone._listStyle = this._listStyle;
			clone._listLevel = this._listLevel;
			clone.MarkSettings = this.MarkSettings != null ? this.MarkSettings.Clone() : null;
			return clone;
		}

		private static string FormatNumber(int number, int format)
		{
			if (format == 1)
			{
				StringBuilder letters = new StringBuilder();

				for (int n = number; n > 0; n = (n - 1) / 26)
					letters.Insert(0, (char)('a' + (n - 1) % 26));

				return letters.ToString();
			}

			if (format == 2 && number < 4000)
			{
				int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
				string[] numerals = { "m", "cm", "d", "cd", "c", "xc", "l", "xl", "x", "ix", "v", "iv", "i" };
				StringBuilder roman = new StringBuilder();

				for (int i = 0, n = number; i < values.Length; i++)
				{
					for (; n >= values[i]; n -= values[i])
						roman.Append(numerals[i]);
				}

				return roman.ToString();
			}

			return number.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		#endregion //Methods
	}
}
