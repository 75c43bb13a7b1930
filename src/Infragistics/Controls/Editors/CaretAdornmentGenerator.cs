/*
 * Keeps the rich text caret's visual adornment in step with the document view. It places the caret
 * presenter on the caret adornment layer, moves it when the caret's pixel location changes, and
 * leans it with a skew transform when the effective formatting at the caret is italic. Caret,
 * layout, content and selection events all funnel into UpdateCaretSkewAndSize. That method merges
 * character settings from four sources in a fixed order and hands the result to the caret's
 * pixel-location check. The adornment is added once an adornment layer exists, either in the
 * constructor or when the text area is initialized, and OnUnloaded detaches every handler and
 * removes it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Documents.RichText;
using System.ComponentModel;

namespace Infragistics.Controls.Editors
{
    ////////////////////////////////////////////////////////////////
    // CaretAdornmentGenerator
    internal class CaretAdornmentGenerator : RichTextAdornmentGeneratorBase
    {
        #region MEMBERS
        /// <summary>
        /// Caret taken from the document view at construction; its PropertyChanged drives the
        /// adornment, and its Presenter is the element placed on the layer and skewed.
        /// </summary>
        private Caret                               _caret;

        /// <summary>
        /// Handle returned by AddAdornment; assigning its PixelLocation moves the presenter, and it
        /// is handed back to RemoveAdornment on unload. It is null until InitializeAdornments
        /// succeeds and again after unload.
        /// </summary>
        private AdornmentInfo                       _caretAdornmentInfo;

        private RichDocumentView                    _documentView;

        /// <summary>
        /// True between a successful InitializeAdornments and OnUnloaded; the caret and selection
        /// handlers return early while it is false, because _caretAdornmentInfo is null then.
        /// </summary>
        private bool                                _adornmentsInitialized;

        /// <summary>
        /// Re-entrancy guard for UpdateCaretSkewAndSize, set only for the duration of one update.
        /// </summary>
        private bool                                _updatingCaretSkewAndSize;
        #endregion //MEMBERS			
		
        #region CONSTRUCTORS
        internal CaretAdornmentGenerator(RichDocumentView documentView)
            : base(documentView, AdornmentLayerInfo.Caret)
        {
            _documentView = documentView;
            // Four handlers are attached here and detached in OnUnloaded using freshly created
            // delegates; that removal works because delegate equality compares the target and the
            // method.
            _documentView.LayoutChanged += new EventHandler<RichDocumentViewLayoutChangedEventArgs>(_documentView_LayoutChanged);
            _caret = _documentView.Caret;
            _caret.PropertyChanged += new PropertyChangedEventHandler(caret_PropertyChanged);
            _documentView.Document.ContentChanged += new EventHandler<DocumentContentChangedEventArgs>(document_ContentChanged);
            _documentView.SelectionManager.PropertyChanged += new PropertyChangedEventHandler(selectionManager_PropertyChanged);

            // AdornmentLayer may still be null at this point, in which case InitializeAdornments
            // does nothing and OnTextAreaInitialized retries.
            InitializeAdornments();
        }
        #endregion //CONSTRUCTORS

        #region OVERRIDES

        #region OnRefreshProperties

        /// <summary>
        /// Nothing is refreshed here; position and skew are pushed from the caret, layout, content
        /// and selection event handlers.
        /// </summary>
        protected internal override void OnRefreshAdornments()
        {
        }

        #endregion //OnRefreshProperties

        #region OnTextAreaInitialized
        protected internal override void OnTextAreaInitialized()
        {
            base.OnTextAreaInitialized();

            // Retries adding the adornment now that the text area is initialized; the flag makes
            // this a no-op if the constructor already succeeded.
            this.InitializeAdornments();
        }
        #endregion //OnTextAreaInitialized

        #region OnUnloaded
        protected internal override void OnUnloaded()
        {
            _caret.PropertyChanged -= new PropertyChangedEventHandler(caret_PropertyChanged);
            _documentView.LayoutChanged -= new EventHandler<RichDocumentViewLayoutChangedEventArgs>(_documentView_LayoutChanged);
            _documentView.Document.ContentChanged -= new EventHandler<DocumentContentChangedEventArgs>(document_ContentChanged);
            _documentView.SelectionManager.PropertyChanged -= new PropertyChangedEventHandler( selectionManager_PropertyChanged );

            // Only remove an adornment that was actually added; clearing the flag lets a later
            // InitializeAdornments add a fresh one.
            if (_adornmentsInitialized)
            {
                this.AdornmentLayer.RemoveAdornment(_caretAdornmentInfo);
                _caretAdornmentInfo = null;

                _adornmentsInitialized = false;
            }
        }
        #endregion //OnUnloaded

        #endregion //OVERRIDES

        #region METHODS

        #region AddSkewTransform
        /// <summary>
        /// With no transform the skew becomes the render transform. A single non-group transform is
        /// wrapped together with the skew in a new TransformGroup, existing transform first, so it
        /// is applied before the skew. An existing TransformGroup is left as it is.
        /// </summary>
        private void AddSkewTransform(RichTextCaretPresenter caretPresenter, SkewTransform skewTransform)
        {
            if (caretPresenter.RenderTransform == null)
            {
                caretPresenter.RenderTransform = skewTransform;
            }
            else if ((caretPresenter.RenderTransform is TransformGroup) == false)
            {
                TransformGroup transformGroup = new TransformGroup();
                transformGroup.Children.Add(caretPresenter.RenderTransform);
                transformGroup.Children.Add(skewTransform);
                caretPresenter.RenderTransform = transformGroup;
            }
        }
        #endregion // AddSkewTransform

        #region caret_PropertyChanged
        private void caret_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_adornmentsInitialized)
                return;

            // Only two caret properties matter: PixelLocation moves the adornment, and
            // DocumentOffset re-evaluates the formatting at the new position.
            if(e.PropertyName == "PixelLocation")
            {
                _caretAdornmentInfo.PixelLocation = _caret.PixelLocation;
            }

            if(e.PropertyName == "DocumentOffset")
            {
                this.UpdateCaretSkewAndSize();
            }
        }
        #endregion // caret_PropertyChanged

        #region document_ContentChanged
        private void document_ContentChanged(object sender, DocumentContentChangedEventArgs e)
        {
            // Only DocumentContentsChanged triggers a re-evaluation; other change types are
            // ignored.
            if( e.ChangeType == DocumentChangeType.DocumentContentsChanged )
                this.UpdateCaretSkewAndSize();
        }
        #endregion //document_ContentChanged	

        #region _documentView_LayoutChanged
        private void _documentView_LayoutChanged(object sender, RichDocumentViewLayoutChangedEventArgs e)
        {
            // After a relayout, the caret's visibility and pixel location are refreshed first,
            // with VerifyPixelLocation given null settings. UpdateCaretSkewAndSize may then verify
            // it again with the merged settings and re-skew the presenter.
            Caret c = this.DocumentView.Caret;
            c.UpdateVisibility();

            c.VerifyPixelLocation(null);

            this.UpdateCaretSkewAndSize();
        }
        #endregion //_documentView_LayoutChanged

        #region ExtractFontSize
        /// <summary>
        /// A source only counts when it carries a size; a later source whose size differs in points
        /// replaces the earlier one, so in effect the last source with a size wins. Example: 12pt
        /// before backspace, 14pt at the offset and no pending size gives 14pt.
        /// </summary>
        private void ExtractFontSize(CharacterSettings characterSettings, ref Extent? fontSize)
        {
            if (characterSettings == null || characterSettings.FontSize == null)
                return;

            if (fontSize == null)
                fontSize = characterSettings.FontSize.Value;
            else
            {
                if (fontSize.Value.Points != characterSettings.FontSize.Value.Points)
                    fontSize = characterSettings.FontSize.Value;
            }
        }
        #endregion // ExtractFontSize

        #region ExtractItalics
        /// <summary>
        /// For ordinary sources the flag only moves from false to true, so one italic source keeps
        /// the result italic. With honorFalseValue, an explicit false in these settings clears an
        /// earlier true and stops. A null Italics always leaves the value unchanged.
        /// </summary>
        private void ExtractItalics(CharacterSettings characterSettings, ref bool isItalic, bool honorFalseValue = false)
        {
            if (honorFalseValue)
            {
                if (isItalic == true)
                {
                    if (characterSettings != null && characterSettings.Italics != null && characterSettings.Italics.Value == false)
                    {
                        isItalic = false;
                        return;
                    }
                }
            }

            if (isItalic == false)
            {
                if (characterSettings != null && characterSettings.Italics != null)
                {
                    if (characterSettings.Italics.Value == true)
                        isItalic = true;
                }
            }
        }
        #endregion // ExtractItalics

        #region ExtractSubscriptAndSuperscript
        /// <summary>
        /// Sub- and superscript are exclusive: once either flag is set, later ordinary sources are
        /// ignored. With honorBaselineValue, an explicit Baseline clears both flags; otherwise a
        /// Subscript or Superscript alignment sets its flag only while both flags are still false.
        /// </summary>
        private void ExtractSubscriptAndSuperscript( CharacterSettings characterSettings, ref bool isSubscript, ref bool isSuperscript, bool honorBaselineValue = false)
        {
            if (honorBaselineValue)
            {
                if (isSubscript == true || isSuperscript == true)
                {
                    if (characterSettings != null && characterSettings.VerticalAlignment != null && characterSettings.VerticalAlignment.Value == RunVerticalAlignment.Baseline)
                    {
                        isSubscript = false;
                        isSuperscript = false;
                        return;
                    }
                }
            }

            if (isSubscript == false && isSuperscript == false)
            {
                if (characterSettings != null && characterSettings.VerticalAlignment != null)
                {
                    if (characterSettings.VerticalAlignment.Value == RunVerticalAlignment.Subscript)
                        isSubscript = true;
                    else if (characterSettings.VerticalAlignment.Value == RunVerticalAlignment.Superscript)
                        isSuperscript = true;
                }
            }
        }
        #endregion // ExtractSubscriptAndSuperscript

        #region InitializeAdornments
        /// <summary>
        /// Adds the caret presenter at the caret's current pixel location; returns without effect
        /// if this was already done or there is no adornment layer yet.
        /// </summary>
        private void InitializeAdornments()
        {
            if (_adornmentsInitialized || this.AdornmentLayer == null)
                return;

            _caretAdornmentInfo = this.AdornmentLayer.AddAdornment(_caret.Presenter, _caret.PixelLocation, null);

            _adornmentsInitialized = true;
        }
        #endregion //InitializeAdornments

        #region RemoveSkewTransform
        /// <summary>
        /// A bare skew clears RenderTransform. In a group, the first skew child is removed and the
        /// group then collapses to its single remaining child, or to null when it is empty. A
        /// transform that is neither a skew nor a group is left alone.
        /// </summary>
        private void RemoveSkewTransform(RichTextCaretPresenter caretPresenter)
        {
            if (caretPresenter.RenderTransform is SkewTransform)
                caretPresenter.RenderTransform = null;
            else
            {
                TransformGroup transformGroup = caretPresenter.RenderTransform as TransformGroup;

                if (transformGroup != null)
                {
                    foreach (Transform childTransform in transformGroup.Children)
                    {

                        if (childTransform is SkewTransform)
                        {
                            // The loop must stop after the removal, because changing Children
                            // while enumerating it would make the enumerator throw on the next
                            // step.
                            transformGroup.Children.Remove(childTransform);
                            break;
                        }
                    }
                    // Example: a group of a TranslateTransform and a skew becomes just the
                    // TranslateTransform.
                    if (transformGroup.Children.Count == 1)
                    {
                        caretPresenter.RenderTransform = transformGroup.Children[0];
                    }
                    else if (transformGroup.Children.Count < 1)
                    {
                        caretPresenter.RenderTransform = null;
                    }
                }
            }
        }
        #endregion //RemoveSkewTransform

        #region selectionManager_PropertyChanged
        void selectionManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_adornmentsInitialized)
                return;

            // A CharacterSettings change on the selection manager re-evaluates the caret skew and
            // size.
            if (e.PropertyName == "CharacterSettings")
                this.UpdateCaretSkewAndSize();
        }
        #endregion //selectionManager_PropertyChanged

        #region UpdateCaretSkewAndSize
        /// <summary>
        /// Italics, sub/superscript and font size are read from four sources in order: the settings
        /// before the last backspace, the settings before the last paragraph insert, the settings
        /// at the caret offset, and the selection's pending settings. Only the pending settings can
        /// clear italics or sub/superscript. The merged settings go to the caret's pixel-location
        /// check, and the presenter then gains or loses its skew.
        /// </summary>
        private void UpdateCaretSkewAndSize()
        {
            // A nested call while an update is running returns at once, for example if a call
            // below raises an event that leads back here. The finally block resets the flag even
            // when an exception escapes.
            if (_updatingCaretSkewAndSize == true)
                return;

            try
            {
                _updatingCaretSkewAndSize = true;

                bool isItalic = false;
                bool isSubscript = false;
                bool isSuperscript = false;
                Extent? currentCaretFontSize = null;

                RichDocumentView documentView = _documentView;

                if (documentView != null && documentView.Document != null)
                {
                    ViewKeyboardHandler keyboardHandler = documentView.KeyboardHandler;

                    #region  All Format Info
                    CharacterSettings characterSettingsBeforeBackspace = keyboardHandler.CharacterSettingsInEffectBeforeLastBackspace;
                    ExtractItalics(characterSettingsBeforeBackspace, ref isItalic);
                    ExtractSubscriptAndSuperscript(characterSettingsBeforeBackspace, ref isSubscript, ref isSuperscript);
                    ExtractFontSize(characterSettingsBeforeBackspace, ref currentCaretFontSize);

                    CharacterSettings characterSettingsBeforeEnter = keyboardHandler.CharacterSettingsInEffectBeforeLastParagraphInsert;
                    ExtractItalics(characterSettingsBeforeEnter, ref isItalic);
                    ExtractSubscriptAndSuperscript(characterSettingsBeforeEnter, ref isSubscript, ref isSuperscript);
                    ExtractFontSize(characterSettingsBeforeEnter, ref currentCaretFontSize);

                    // A zero-length span at the caret's offset asks for the settings common at
                    // that single position.
                    CharacterSettings characterSettingsAtOffset = documentView.Document.GetCommonCharacterSettings(new DocumentSpan((int)_caret.DocumentOffset, 0), false);
                    ExtractItalics(characterSettingsAtOffset, ref isItalic);
                    ExtractSubscriptAndSuperscript(characterSettingsAtOffset, ref isSubscript, ref isSuperscript);
                    ExtractFontSize(characterSettingsAtOffset, ref currentCaretFontSize);

                    CharacterSettings pendingCharacterSettings = documentView.Selection.PendingCharacterSettings;
                    // The pending settings come last and use the honor flags, so an explicit false
                    // or Baseline there overrides what the earlier sources set.
                    ExtractItalics(pendingCharacterSettings, ref isItalic, honorFalseValue: true);
                    ExtractSubscriptAndSuperscript(pendingCharacterSettings, ref isSubscript, ref isSuperscript, honorBaselineValue: true);
                    ExtractFontSize(pendingCharacterSettings, ref currentCaretFontSize);
                    #endregion //All Format Info

                    CharacterSettings valuesForWhichToVerifyPixelLocations = new CharacterSettings();
                    // Only true is recorded for italics; a non-italic result is passed as null
                    // rather than false.
                    valuesForWhichToVerifyPixelLocations.Italics = isItalic ? new bool?(true) : null;
                    valuesForWhichToVerifyPixelLocations.FontSize = currentCaretFontSize;

                    // Vertical alignment is always filled in, falling back to Baseline when
                    // neither flag is set.
                    if (isSuperscript == true)
                        valuesForWhichToVerifyPixelLocations.VerticalAlignment = RunVerticalAlignment.Superscript;
                    else if (isSubscript == true)
                        valuesForWhichToVerifyPixelLocations.VerticalAlignment = RunVerticalAlignment.Subscript;
                    else
                        valuesForWhichToVerifyPixelLocations.VerticalAlignment = RunVerticalAlignment.Baseline;

                    if(valuesForWhichToVerifyPixelLocations.Italics != null || valuesForWhichToVerifyPixelLocations.FontSize != null || valuesForWhichToVerifyPixelLocations.VerticalAlignment != null)
                        _caret.VerifyPixelLocation(valuesForWhichToVerifyPixelLocations);
                }

                RichTextCaretPresenter caretPresenter = _caret.Presenter;

                if (isItalic)
                {
                    // AngleX is in degrees, so 347 shears like -13. CenterY at 0.75 of the
                    // presenter height keeps the row three quarters down fixed; for a 20-unit-tall
                    // caret, the skew pivots at y = 15.
                    AddSkewTransform(caretPresenter, new SkewTransform { AngleX = 347, CenterY = caretPresenter.ActualHeight * 0.75 });
                }
                else
                {
                    // Removal is only attempted when some transform exists; a non-italic result
                    // leaves any non-skew transform in place.
                    if (caretPresenter.RenderTransform != null)
                    {
                        RemoveSkewTransform(caretPresenter);
                    }
                }
            }
            finally
            {
                _updatingCaretSkewAndSize = false;
            }
        }
        #endregion //UpdateCaretSkewAndSize	
    
        #endregion //METHODS				
    }
}
