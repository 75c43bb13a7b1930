// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Infragistics.Documents.RichText.Serialization;

namespace Infragistics.Documents.RichText
{
	public partial class Selection
	{
		#region Public Methods

		#region Copy

		/// <summary>
		/// Puts the selected content on the clipboard, in the formats of the owner's clipboard serialization providers.
		/// </summary>
		public void Copy()
		{
			if (this._document == null)
				return;

			this.EnsureCurrent();
			if (this.GetSelectedSpans().Count == 0 || this.RaiseClipboardOperationExecuting(ClipboardOperation.Copy) == false)
				return;

			try
			{
				this.CopyToClipboard();
			}
			finally
			{
				this.RaiseClipboardOperationExecuted(ClipboardOperation.Copy);
			}
		}

		#endregion //Copy

		#region Cut

		/// <summary>
		/// Puts the selected content on the clipboard and deletes it.
		/// </summary>
		public void Cut()
		{
			if (this.IsReadOnly)
				return;

			this.EnsureCurrent();
			if (this.GetSelectedSpans().Count == 0 || this.RaiseClipboardOperationExecuting(ClipboardOperation.Cut) == false)
				return;

			try
			{
				if (this.CopyToClipboard())
				{
					// The owner's clipboard transaction (opened while executing) records the deletion.
					List<DocumentSpan> spans = this.GetSelectedSpans();
					int caretOffset = spans.Min(s => s.Start);
					bool deleted = true;

					foreach (DocumentSpan span in spans.OrderByDescending(s => s.Start))
					{
						string cancelMessage;
						this._document.DeleteContents(span, out cancelMessage);
						if (string.IsNullOrEmpty(cancelMessage) == false)
						{
							deleted = false;
							break;
						}
					}

					if (deleted)
					{
						this.EnsureCurrent();
						this.CollapseTo(caretOffset);
						this.RaiseChanges();
					}
				}
			}
			finally
			{
				this.RaiseClipboardOperationExecuted(ClipboardOperation.Cut);
			}
		}

		#endregion //Cut

		#region Paste

		/// <summary>
		/// Replaces the selected content with the clipboard content read by the first of the owner's clipboard serialization
		/// providers that can read it (when the clipboard holds one of the owner's clipboard formats).
		/// </summary>
		public void Paste()
		{
			if (this.IsReadOnly)
				return;

			RichTextDocument fragment = this.GetFragmentFromClipboard();
			if (fragment == null || this.RaiseClipboardOperationExecuting(ClipboardOperation.Paste) == false)
				return;

			try
			{
				this.EnsureCurrent();
				if (this._owner != null)
					this._owner.OnSelectionReplacingText(this._range.Span);

				string error = null;
				bool completed = false;
				try
				{
					error = this.ReplaceSelectedContent(string.Empty, false);
					if (error == null)
					{
						int offset = this._document.AdjustDocumentOffsetForInput(this._range.Start);
						int lengthBefore = this._document.AggregateOffsetCount;
						this._document.InsertFragment(offset, fragment, out error);

						if (string.IsNullOrEmpty(error))
						{
							error = null;
							this.EnsureCurrent();
							this.CollapseTo(offset + this._document.AggregateOffsetCount - lengthBefore);
							this.RaiseChanges();
						}
					}

					completed = true;
				}
				finally
				{
					if (this._owner != null)
						this._owner.OnSelectionReplacedText(completed ? error : (error ?? "The clipboard content could not be pasted."));
				}
			}
			finally
			{
				this.RaiseClipboardOperationExecuted(ClipboardOperation.Paste);
			}
		}

		#endregion //Paste

		#endregion //Public Methods

		#region Private Methods

		#region CopyToClipboard

		// Writes the selected content to the clipboard; returns false when the clipboard could not be written.
		private bool CopyToClipboard()
		{
			RichTextDocument fragment = this.CopySelectedContent();
			if (fragment == null)
				return false;

			DataObject data = new DataObject();
			foreach (SerializationProviderBase provider in this.GetClipboardProviders())
				provider.SetClipboardData(fragment, data);

			try
			{
				Clipboard.SetDataObject(data, true);
				return true;
			}
			catch (ExternalException)
			{
				// Another process holds the clipboard.
				return false;
			}
		}

		#endregion //CopyToClipboard

		#region CopySelectedContent

		// The selected content as a new document; several ranges are joined in document order, each in its own paragraph.
		private RichTextDocument CopySelectedContent()
		{
			List<DocumentSpan> spans = this.GetSelectedSpans().OrderBy(s => s.Start).ToList();
			if (spans.Count == 0)
				return null;

			RichTextDocument fragment = this._document.CopyFragment(spans[0]);
			for (int i = 1; i < spans.Count; i++)
			{
				string cancelMessage;
				fragment.InsertParagraph(fragment.AggregateOffsetCount - 1, out cancelMessage);
				fragment.InsertFragment(fragment.AggregateOffsetCount - 1, this._document.CopyFragment(spans[i]), out cancelMessage);
			}

			return fragment;
		}

		#endregion //CopySelectedContent

		#region GetClipboardProviders

		private IEnumerable<SerializationProviderBase> GetClipboardProviders()
		{
			List<SerializationProviderBase> providers = this._owner != null ? this._owner.ClipboardSerializationProviders : null;
			return providers != null ? providers.Where(p => p != null) : Enumerable.Empty<SerializationProviderBase>();
		}

		#endregion //GetClipboardProviders

		#region GetFragmentFromClipboard

		// Reads the clipboard with the first provider that can; null when the clipboard holds none of the owner's formats or nothing a provider reads.
		private RichTextDocument GetFragmentFromClipboard()
		{
			IDataObject data;
			try
			{
				data = Clipboard.GetDataObject();
			}
			catch (ExternalException)
			{
				return null;
			}

			if (data == null)
				return null;

			string formats = this._owner != null ? this._owner.ClipboardFormats : null;
			if (string.IsNullOrWhiteSpace(formats) == false)
			{
				bool hasAcceptedFormat = formats
					.Split(',')
					.Select(f => f.Trim())
					.Where(f => f.Length > 0)
					.Any(f => IsFormatPresent(data, f));

				if (hasAcceptedFormat == false)
					return null;
			}

			foreach (SerializationProviderBase provider in this.GetClipboardProviders())
			{
				try
				{
					RichTextDocument fragment = provider.GetClipboardData(data);
					if (fragment != null)
						return fragment;
				}
				catch (ExternalException)
				{
					// The data of this format could not be read from the clipboard; try the next provider.
				}
			}

			return null;
		}

		#endregion //GetFragmentFromClipboard

		#region IsFormatPresent

		private static bool IsFormatPresent(IDataObject data, string format)
		{
			try
			{
				return data.GetDataPresent(format, true);
			}
			catch (ExternalException)
			{
				return false;
			}
		}

		#endregion //IsFormatPresent

		#region RaiseClipboardOperationExecuted / Executing

		private void RaiseClipboardOperationExecuted(ClipboardOperation operation)
		{
			if (this._owner != null)
				this._owner.OnClipboardOperationExecuted(new RichTextClipboardOperationEventArgs(operation));
		}

		// Returns false when the owner cancelled the operation.
		private bool RaiseClipboardOperationExecuting(ClipboardOperation operation)
		{
			if (this._owner == null)
				return true;

			RichTextClipboardOperationCancelEventArgs args = new RichTextClipboardOperationCancelEventArgs(operation);
			this._owner.OnClipboardOperationExecuting(args);
			return args.Cancel == false;
		}

		#endregion //RaiseClipboardOperationExecuted / Executing

		#endregion //Private Methods
	}
}
