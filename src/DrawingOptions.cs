/*
 * Carries one drawing's settings as public mutable fields with defaults: a visible rectangle of
 * line width one, ordered above.
 */
using System;
using System.Drawing;
using STOCKCHARTXLib;

public sealed class DrawingOptions
{
	public int Id = 0;
	public string Label = string.Empty;
	public DrawingType Kind = DrawingType.Rectangle;
	public int Style = 0;
	public double Offset = 0;
	public int Index = 0;
	public double Scale = 0;
	public bool Visible = true;
	public string Tag = string.Empty;
	/// <summary>
	/// The default colour is the empty System.Drawing colour converted to its OLE integer form.
	/// </summary>
	public int Color = ColorTranslator.ToOle(System.Drawing.Color.Empty);
	public int Priority = 0;
	public int LineWidth = 1;
	public ZOrder Order = ZOrder.zorder_Above;
}
