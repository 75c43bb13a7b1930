using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Automation.Peers;
using Infragistics.AutomationPeers;
using Infragistics.Collections;
using Infragistics.Controls;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Controls.Menus;
using Infragistics.Controls.Primitives;
using Infragistics.Documents.RichText;
using Infragistics.Documents.RichText.Serialization;
using Infragistics.Shared;
using Infragistics.Undo;
using Infragistics.Windows;
using Infragistics.Windows.Helpers;
using Infragistics.Windows.Ime;
using Infragistics.Windows.Internal;
using Infragistics.Windows.Licensing;
using Infragistics.Windows.Themes;

namespace Infragistics.Controls.Editors
{
	internal class BorderElementProxy
	{
		internal BorderElementProxy(double x1, double x2, double y1, double y2, double strokeThickness, ColorInfo color, Brush brush, DoubleCollection dashArray, double textAreaOffsetX, double textAreaOffsetY, bool isVertical) { throw new NotImplementedException(); }
		internal ColorInfo Color { get; }
		internal double StrokeThickness { get; }
		internal double StartOffsetInTextAreaCoords { get; }
		internal double EndOffsetInTextAreaCoords { get; set; }
		internal double OtherDimensionOffsetInTextAreaCoords { get; }
		internal double Length { get; }
		internal double X2 { get; set; }
		internal double Y2 { get; set; }
	}
}
