/*
 * Measures and paints text blocks onto a Graphics surface: shift headers, axis, button, hat and
 * shift-button controls, each with its name and the command names it maps to. Most element kinds
 * have a Measure method that returns the size a block needs and a Draw method that paints into a
 * rectangle; the Draw side rebuilds the same rows in the same order, so a rectangle sized by the
 * matching Measure call fits the drawing. Both sides read the fonts, brushes, pens, paddings and
 * label strings held by the instance. The instance owns these objects and Dispose releases them,
 * so it must not be drawn with after that call.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Globalization;
using System.Windows.Forms;
using SaiNode;
using SaiNode.Schema.SD;

namespace WelraVex
{
	public sealed class ProfileArtist : IDisposable
	{
		/// <summary>
		/// Setters on this and the style properties below only swap the reference; an object that
		/// is replaced is not disposed here, while the current one is disposed by Dispose.
		/// </summary>
		public string PageNumberString
		{
			get { return m_pagenum; }
			set { m_pagenum = value; }
		}

		/// <summary>
		/// Suffix appended to a hat's name when the hat acts as a mouse, in both MeasureControlHat
		/// and DrawControlHat.
		/// </summary>
		public string MouseString
		{
			get { return m_mouse; }
			set { m_mouse = value; }
		}

		/// <summary>
		/// Suffixes for the MouseX and MouseY axis roles; the measured label must use the same text
		/// the draw call paints, or the block may be too narrow.
		/// </summary>
		public string MouseXString
		{
			get { return m_mousex; }
			set { m_mousex = value; }
		}

		public string MouseYString
		{
			get { return m_mousey; }
			set { m_mousey = value; }
		}

		public string DocumentName
		{
			get { return m_docname; }
			set { m_docname = value; }
		}

		/// <summary>
		/// Returns the image representing one of the DefaultHat values
		/// </summary>
		/// <param name="index">The value of a Band, between 0 and 8</param>
		/// <returns>One of the hat images</returns>
		public static System.Drawing.Image HatImage(uint index)
		{
			// Values 0 to 8 map one-to-one onto the nine hat images.
			switch (index)
			{
				case 0: return Resource.Hat0Image;
				case 1: return Resource.Hat1Image;
				case 2: return Resource.Hat2Image;
				case 3: return Resource.Hat3Image;
				case 4: return Resource.Hat4Image;
				case 5: return Resource.Hat5Image;
				case 6: return Resource.Hat6Image;
				case 7: return Resource.Hat7Image;
				case 8: return Resource.Hat8Image;
				// Any index above 8 falls back to the image for 0 rather than failing, so a bad
				// band value still draws an icon.
				default: return Resource.Hat0Image;
			}
		}

		/// <summary>
		/// The getter forces Near alignment on both axes every time it is read, so a format
		/// assigned through the setter has its alignment overwritten on its first use. Every
		/// DrawString in this class passes this format.
		/// </summary>
		public StringFormat StringFormat
		{
			get
			{
				m_fmt.Alignment = StringAlignment.Near;
				m_fmt.LineAlignment = StringAlignment.Near;
				return m_fmt;
			}
			set { m_fmt = value; }
		}

		#region Colors, fonts, and other display parameters
		/// <summary>
		/// Each visual element pairs a font with a brush; the Measure methods use the fonts only,
		/// while the Draw methods use both.
		/// </summary>
		public Font DeviceNameFont
		{
			get { return m_font_title; }
			set { m_font_title = value; }
		}

		public Brush DeviceNameBrush
		{
			get { return m_brush_title; }
			set { m_brush_title = value; }
		}

		public Font ProfilePageFont
		{
			get { return m_font_subtitle; }
			set { m_font_subtitle = value; }
		}

		public Brush ProfilePageBrush
		{
			get { return m_brush_subtitle; }
			set { m_brush_subtitle = value; }
		}

		public Font ShiftNameFont
		{
			get { return m_font_shiftname; }
			set { m_font_shiftname = value; }
		}

		public Brush ShiftNameBrush
		{
			get { return m_brush_shiftname; }
			set { m_brush_shiftname = value; }
		}

		public Brush HeaderBackgroundBrush
		{
			get { return m_brush_background; }
			set { m_brush_background = value; }
		}

		public Font ControlNameFont
		{
			get { return m_font_controlname; }
			set { m_font_controlname = value; }
		}

		public Brush ControlNameBrush
		{
			get { return m_brush_controlname; }
			set { m_brush_controlname = value; }
		}

		/// <summary>
		/// Brush used for a control's name when the caller passes isassigned as false; the default
		/// is gray, against black for assigned names.
		/// </summary>
		public Brush ControlNameUnassignedBrush
		{
			get { return m_brush_controlname_unassigned; }
			set { m_brush_controlname_unassigned = value; }
		}

		public Brush ShiftButtonBackgroundBrush
		{
			get { return m_brush_shiftbackground; }
			set { m_brush_shiftbackground = value; }
		}

		public Font CommandNameFont
		{
			get { return m_font_commandname; }
			set { m_font_commandname = value; }
		}

		public Brush CommandNameBrush
		{
			get { return m_brush_commandname; }
			set { m_brush_commandname = value; }
		}

		public Pen HeaderPen
		{
			get { return m_pen_header; }
			set { m_pen_header = value; }
		}

		public Pen DividerPen
		{
			get { return m_pen_divider; }
			set { m_pen_divider = value; }
		}

		public Pen SliderPen
		{
			get { return m_sliderpen; }
			set { m_sliderpen = value; }
		}

		/// <summary>
		/// Paddings are added once per block, as Horizontal to the width and Vertical to the
		/// height, by every Measure method, and are not applied to positions in the Draw methods.
		/// </summary>
		public Padding ShiftPadding
		{
			get { return m_shiftpadding; }
			set { m_shiftpadding = value; }
		}

		public int ShiftCommandSpacing
		{
			get { return m_shiftcommandspacing; }
			set { m_shiftcommandspacing = value; }
		}

		public Padding ControlPadding
		{
			get { return m_controlpadding; }
			set { m_controlpadding = value; }
		}
		#endregion

		#region Utilities
		/// <summary>
		/// Measures text correctly if value is null or empty (it returns the 'height' of one character to the caller)
		/// </summary>
		private static SizeF MeasureString(Graphics g, string val, Font font)
		{
			// Without this, an empty or null string would measure with zero height and the row it
			// stands for would collapse. Measuring "1" keeps one line of height for it.
			if (string.IsNullOrEmpty(val))
				return g.MeasureString("1", font);
			else
				return g.MeasureString(val, font);
		}

		private static string FormatAxisBand(uint min, uint max, string cmd)
		{
			// Builds a band row such as "25% - 50% = Fire" from the previous band's upper value,
			// this band's upper value and the command name.
			return min.ToString(CultureInfo.CurrentCulture)+"% - "+max.ToString(CultureInfo.CurrentCulture)+"% = "+cmd;
		}

		private static bool DrawThisBand(uint value, bool way8)
		{
			// With way8 every value 0 to 8 is drawn; otherwise only 0, 1, 3, 5 and 7 pass, so a
			// four-way hat shows five rows instead of nine.
			if (way8)
				return value >= 0 && value < 9;
			else
				return (value == 0 || value == 1 || value == 3 || value == 5 || value == 7);
		}

		private void DrawSlider(Graphics g, RectangleF rect, uint value, uint min, uint max)
		{
			// Draws a horizontal divider through the vertical middle of rect and a thicker
			// vertical tick across the middle half of its height.
			float y = (rect.Top + rect.Bottom) / 2;
			g.DrawLine(this.DividerPen, rect.Left, y, rect.Right, y);
			float over = rect.Height / 4;
			// The tick position is value as a fraction of (max - min) across the width. Example:
			// Left 10, Width 100, value 15, range 0 to 30 gives px = 10 + 100 * 15 / 30 = 60, the
			// midpoint.
			float px = rect.Left + rect.Width * value / (max - min);
			g.DrawLine(this.SliderPen, px, rect.Top + over, px, rect.Bottom - over);
		}
		#endregion

		#region Headers
		internal SizeF MeasureShiftHeader(Graphics g, string name, string cmd, string fallback)
		{
			SizeF namesize = MeasureString(g, name, this.ShiftNameFont);
			SizeF cmdsize = MeasureString(g, cmd, this.CommandNameFont);
			SizeF fbsize = MeasureString(g, fallback, this.CommandNameFont);
			// Width is the widest of the three rows, where the fallback row also reserves the
			// fallback image's width to its right. That width is reserved even when fallback is
			// empty, since MeasureString still measures "1".
			float newwidth = Math.Max(namesize.Width, Math.Max(cmdsize.Width, fbsize.Width + Resource.FallbackImage.Size.Width)) + this.ShiftPadding.Horizontal;
			// Height stacks the name, command and fallback rows, so an empty command or fallback
			// still takes one line each.
			float newheight = namesize.Height + cmdsize.Height + fbsize.Height + this.ShiftPadding.Vertical;
			return new SizeF(newwidth, newheight);
		}

		internal void DrawShiftHeader(Graphics g, RectangleF rect, string name, string cmd, string fallback)
		{
			SizeF namesize = MeasureString(g, name, this.ShiftNameFont);
			SizeF cmdsize = MeasureString(g, cmd, this.CommandNameFont);
			SizeF fbsize = MeasureString(g, fallback, this.CommandNameFont);

			// The name row spans the full width on a filled background; the command and fallback
			// rows below it are right-aligned.
			RectangleF newrect = new RectangleF(rect.Left, rect.Top, rect.Width, namesize.Height);
			g.FillRectangle(this.HeaderBackgroundBrush, newrect);
			g.DrawString(name, this.ShiftNameFont, this.ShiftNameBrush, newrect, this.StringFormat);
			newrect = new RectangleF(rect.Right - cmdsize.Width, rect.Top + namesize.Height, cmdsize.Width, cmdsize.Height);
			g.DrawString(cmd, this.CommandNameFont, this.CommandNameBrush, newrect, this.StringFormat);
			// The fallback text ends where the fallback image begins, so the image sits at the
			// right edge of the block.
			newrect = new RectangleF(rect.Right - fbsize.Width - Resource.FallbackImage.Size.Width, rect.Top + namesize.Height + cmdsize.Height, fbsize.Width, fbsize.Height);
			g.DrawString(fallback, this.CommandNameFont, this.CommandNameBrush, newrect, this.StringFormat);
			// The image is drawn only for a non-empty fallback, though the Measure side always
			// leaves room for it.
			if (!string.IsNullOrEmpty(fallback))
			{
				RectangleF imageRect = new RectangleF(rect.Right - Resource.FallbackImage.Size.Width, rect.Top + (int)namesize.Height + cmdsize.Height, Resource.FallbackImage.Width, Resource.FallbackImage.Size.Height);
				g.DrawImage(Resource.FallbackImage, imageRect);
			}
			// The outline is drawn last so it sits on top of the background fill.
			g.DrawRectangle(this.HeaderPen, rect.Left, rect.Top, rect.Width, rect.Height);
		}
		#endregion

		#region Axis
		internal SizeF MeasureControlAxis(Graphics g, string name, ControlAxis axis, ProfileHelper helper)
		{
			SizeF namesize = MeasureString(g, name, this.ControlNameFont);
			// Role types not handled here keep the plain name size, matching the default branch of
			// DrawControlAxis.
			switch (axis.RoleType)
			{
				case PersistRole.EnumRoleType.View:
					{
						// Only the first Bands child is used: the loop breaks after it, as
						// DrawControlAxis returns after the same child.
						foreach (object child in axis)
						{
							Bands bands = child as Bands;
							if (bands != null)
							{
								// min carries the previous band's upper value, so the rows read as
								// consecutive ranges. Example: band values 25, 50, 100 give "0% -
								// 25%", "25% - 50%" and "50% - 100%".
								uint min = 0;
								foreach (object grandchild in bands)
								{
									Band band = grandchild as Band;
									if (band != null)
									{
										string text = FormatAxisBand(min, band.Value, helper.GetCommandName(band.Command));
										SizeF textsize = MeasureString(g, text, this.CommandNameFont);
										namesize.Width = Math.Max(namesize.Width, textsize.Width);
										namesize.Height += textsize.Height;
										min = band.Value;
									}
								}
								break;
							}
						}
					}
					break;
				case PersistRole.EnumRoleType.Directional:
					{
						foreach (object child in axis)
						{
							Directional directional = child as Directional;
							if (directional != null)
							{
								// The label is measured as DrawControlAxis draws it, with " (".
								namesize = g.MeasureString(name + " (" + directional.Sensitivity.ToString(CultureInfo.CurrentCulture) + ")", this.ControlNameFont);
								// The up and down rows are each measured with their arrow image
								// width added, through MeasureDirectionalAxis.
								string upText = " = " + helper.GetCommandName(directional.Up);
								string downText = " = " + helper.GetCommandName(directional.Down);
								SizeF upsize = this.MeasureDirectionalAxis(g, upText, Resource.IncrementImage);
								SizeF downsize = this.MeasureDirectionalAxis(g, downText, Resource.DecrementImage);
								namesize.Width = Math.Max(Math.Max(namesize.Width, downsize.Width), upsize.Width);
								namesize.Height += (upsize.Height + downsize.Height);
								break;
							}
						}
					}
					break;
				case PersistRole.EnumRoleType.MouseX:
					namesize = g.MeasureString(name + this.MouseXString, this.ControlNameFont);
					// Height is doubled: one line for the label and one line of space for the
					// slider DrawControlAxis paints beneath it.
					namesize.Height = namesize.Height * 2f;
					break;
				case PersistRole.EnumRoleType.MouseY:
					namesize = g.MeasureString(name + this.MouseYString, this.ControlNameFont);
					namesize.Height = namesize.Height * 2f;
					break;
			}
			// The padding is added after the switch, so every role type, including unhandled ones,
			// gets the same margins.
			return new SizeF(namesize.Width + this.ControlPadding.Horizontal, namesize.Height + this.ControlPadding.Vertical);
		}

		internal void DrawControlAxis(bool isassigned, Graphics g, RectangleF rect, string name, ControlAxis axis, ProfileHelper helper)
		{
			// namesize is the height of the plain name, used as the top offset of the rows drawn
			// under the label.
			SizeF namesize = MeasureString(g, name, this.ControlNameFont);
			switch (axis.RoleType)
			{
				case PersistRole.EnumRoleType.View:
					{
						// The name is drawn into the whole rect; the band rows then start one
						// name-height lower.
						g.DrawString(name, this.ControlNameFont, isassigned ? this.ControlNameBrush : this.ControlNameUnassignedBrush, rect, this.StringFormat);
						foreach (object child in axis)
						{
							Bands bands = child as Bands;
							if (bands != null)
							{
								uint min = 0;
								float top = rect.Top + namesize.Height;
								foreach (object grandchild in bands)
								{
									Band band = grandchild as Band;
									if (band != null)
									{
										string text = FormatAxisBand(min, band.Value, helper.GetCommandName(band.Command));
										SizeF textsize = MeasureString(g, text, this.CommandNameFont);
										RectangleF newrect = new RectangleF(rect.Left, top, rect.Width, textsize.Height);
										g.DrawString(text, this.CommandNameFont, this.CommandNameBrush, newrect, this.StringFormat);
										min = band.Value;
										top += textsize.Height;
									}
								}
								// Returning after the first Bands child mirrors the break in
								// MeasureControlAxis.
								return;
							}
						}
					}
					break;
				case PersistRole.EnumRoleType.Directional:
					{
						// any records whether a Directional child was found; without one the label
						// still shows, with a sensitivity of 0.
						bool any = false;
						foreach (object child in axis)
						{
							Directional directional = child as Directional;
							if (directional != null)
							{
								any = true;
								g.DrawString(name + " (" + directional.Sensitivity.ToString(CultureInfo.CurrentCulture) + ")", this.ControlNameFont, isassigned ? this.ControlNameBrush : this.ControlNameUnassignedBrush, rect, this.StringFormat);
								float top = rect.Top + namesize.Height;
								// Each call returns the height of the row it drew, which moves top
								// down so the decrement row lands under the increment row.
								top += this.DrawDirectionalCommand(g, rect, top, Resource.IncrementImage, " = " + helper.GetCommandName(directional.Up));
								top += this.DrawDirectionalCommand(g, rect, top, Resource.DecrementImage, " = " + helper.GetCommandName(directional.Down));
								break;
							}
						}
						if (!any)
							g.DrawString(name + " (0)", this.ControlNameFont, isassigned ? this.ControlNameBrush : this.ControlNameUnassignedBrush, rect, this.StringFormat);
					}
					break;
				case PersistRole.EnumRoleType.MouseX:
					{
						RectangleF newrect = new RectangleF(rect.Left, rect.Top, rect.Width, namesize.Height);
						g.DrawString(name + this.MouseXString, this.ControlNameFont, isassigned ? this.ControlNameBrush : this.ControlNameUnassignedBrush, newrect, this.StringFormat);
						foreach (object child in axis)
						{
							MouseX mousex = child as MouseX;
							if (mousex != null)
							{
								// The slider takes the middle half of the width. Example: Width
								// 200 gives slidewidth 100, so it starts at Left + 50 and is 100
								// wide.
								float slidewidth = rect.Width / 2;
								newrect = new RectangleF(rect.Left + slidewidth / 2, rect.Top + namesize.Height, rect.Width - slidewidth, rect.Height - namesize.Height);
								// Sensitivity is plotted on a fixed scale of 0 to 30.
								this.DrawSlider(g, newrect, mousex.Sensitivity, 0, 30);
								return;
							}
						}
					}
					break;
				case PersistRole.EnumRoleType.MouseY:
					{
						RectangleF newrect = new RectangleF(rect.Left, rect.Top, rect.Width, namesize.Height);
						g.DrawString(name + this.MouseYString, this.ControlNameFont, isassigned ? this.ControlNameBrush : this.ControlNameUnassignedBrush, newrect, this.StringFormat);
						foreach (object child in axis)
						{
							MouseY mousey = child as MouseY;
							if (mousey != null)
							{
								float slidewidth = rect.Width / 2;
								newrect = new RectangleF(rect.Left + slidewidth / 2, rect.Top + namesize.Height, rect.Width - slidewidth, rect.Height - namesize.Height);
								this.DrawSlider(g, newrect, mousey.Sensitivity, 0, 30);
								return;
							}
						}
					}
					break;
				default:
					// Unhandled role types show only the name, in the assigned or unassigned
					// brush.
					g.DrawString(name, this.ControlNameFont, isassigned ? this.ControlNameBrush : this.ControlNameUnassignedBrush, rect, this.StringFormat);
					break;
			}
		}

		/// <summary>
		/// Adds the arrow image's width to the command text width; the height stays that of the
		/// text.
		/// </summary>
		internal SizeF MeasureDirectionalAxis(Graphics g, string cmd, Image image)
		{
			SizeF cmdsize = MeasureString(g, cmd, this.CommandNameFont);
			cmdsize.Width = cmdsize.Width + image.Size.Width;
			return cmdsize;
		}

		internal float DrawDirectionalCommand(Graphics g, RectangleF rect, float top, Image image, string name)
		{
			SizeF namesize = MeasureString(g, name, this.CommandNameFont);
			// The image is offset one unit from the left edge while the text starts at the full
			// image width, so the text lies just to the right of the icon.
			RectangleF imageRect = new RectangleF(rect.Left+1, top, image.Size.Width, image.Size.Height);
			g.DrawImage(image, imageRect);
			RectangleF newrect = new RectangleF(rect.Left + image.Size.Width, top, rect.Width - image.Size.Width, namesize.Height);
			g.DrawString(name, this.CommandNameFont, this.CommandNameBrush, newrect, this.StringFormat);
			// Returning the text height rather than the image height lets callers stack rows by
			// text line.
			return namesize.Height;
		}
		#endregion

		#region Buttons
		/// <summary>
		/// A button block is only its label plus the control padding.
		/// </summary>
		internal SizeF MeasureControlButton(Graphics g, string value)
		{
			SizeF namesize = MeasureString(g, value, this.ControlNameFont);
			return new SizeF(namesize.Width + this.ControlPadding.Horizontal, namesize.Height + this.ControlPadding.Vertical);
		}

		internal void DrawControlButton(bool isassigned, Graphics g, RectangleF rect, string value)
		{
			g.DrawString(value, this.ControlNameFont, isassigned ? this.ControlNameBrush : this.ControlNameUnassignedBrush, rect, this.StringFormat);
		}
		#endregion

		#region Hats
		internal SizeF MeasureControlHat(Graphics g, string name, bool way8, ControlHat hat, ProfileHelper helper)
		{
			SizeF namesize = MeasureString(g, name, this.ControlNameFont);
			switch (hat.RoleType)
			{
				case PersistRole.EnumRoleType.View:
					foreach (object child in hat)
					{
						Bands bands = child as Bands;
						if (bands != null)
						{
							foreach (object grandchild in bands)
							{
								Band band = grandchild as Band;
								// DrawThisBand filters the rows here exactly as in DrawControlHat,
								// so measured and drawn row counts match.
								if ((band != null) && DrawThisBand(band.Value, way8))
								{
									string text = "= " + helper.GetCommandName(band.Command);
									SizeF textsize = MeasureString(g, text, this.CommandNameFont);
									// Each row reserves the width of that band's hat image to the
									// left of the "= command" text.
									SizeF hatsize = ProfileArtist.HatImage(band.Value).Size;
									namesize.Width = Math.Max(namesize.Width, textsize.Width + hatsize.Width);
									namesize.Height += textsize.Height;
								}
							}
							break;
						}
					}
					break;
				case PersistRole.EnumRoleType.Mouse:
					namesize = MeasureString(g, name + this.MouseString, this.ControlNameFont);
					// Doubled height leaves a line for the two sliders drawn under the label.
					namesize.Height = namesize.Height * 2f;
					break;
			}
			return new SizeF(namesize.Width + this.ControlPadding.Horizontal, namesize.Height + this.ControlPadding.Vertical);
		}

		internal void DrawControlHat(bool isassigned, Graphics g, RectangleF rect, string name, bool way8, ControlHat hat, ProfileHelper helper)
		{
			SizeF namesize = MeasureString(g, name, this.ControlNameFont);
			switch (hat.RoleType)
			{
				case PersistRole.EnumRoleType.View:
					{
						g.DrawString(name, this.ControlNameFont, isassigned ? this.ControlNameBrush : this.ControlNameUnassignedBrush, rect, this.StringFormat);
						foreach (object child in hat)
						{
							Bands bands = child as Bands;
							if (bands != null)
							{
								// Unlike axis bands, hat rows carry no range; each row is an icon
								// chosen by the band value plus its command.
								float top = rect.Top + namesize.Height;
								foreach (object grandchild in bands)
								{
									Band band = grandchild as Band;
									if ((band != null) && DrawThisBand(band.Value, way8))
									{
										Image img = ProfileArtist.HatImage(band.Value);
										string text = "= " + helper.GetCommandName(band.Command);
										SizeF textsize = MeasureString(g, text, this.CommandNameFont);
										RectangleF imageRect = new RectangleF(rect.Left + 1, top, img.Size.Width, img.Size.Height);
										g.DrawImage(img, imageRect);
										RectangleF newrect = new RectangleF(rect.Left + img.Size.Width, top, rect.Width - img.Size.Width, textsize.Height);
										g.DrawString(text, this.CommandNameFont, this.CommandNameBrush, newrect, this.StringFormat);
										top += textsize.Height;
									}
								}
								return;
							}
						}
					}
					break;
				case PersistRole.EnumRoleType.Mouse:
					{
						RectangleF newrect = new RectangleF(rect.Left, rect.Top, rect.Width, namesize.Height);
						g.DrawString(name + this.MouseString, this.ControlNameFont, isassigned ? this.ControlNameBrush : this.ControlNameUnassignedBrush, rect, this.StringFormat);
						foreach (object child in hat)
						{
							Mouse mouse = child as Mouse;
							if (mouse != null)
							{
								// Two sliders share the width, each a quarter wide. Example: Width
								// 160 gives slidewidth 40; the X slider spans Left + 20 to Left +
								// 60 and the Y slider Left + 100 to Left + 140.
								float slidewidth = rect.Width / 4;
								newrect = new RectangleF(rect.Left + slidewidth / 2, rect.Top + namesize.Height, rect.Width / 2 - slidewidth, rect.Height - namesize.Height);
								this.DrawSlider(g, newrect, mouse.XSensitivity, 0, 30);
								newrect = new RectangleF(rect.Left + (rect.Width + slidewidth) / 2, rect.Top + namesize.Height, rect.Width / 2 - slidewidth, rect.Height - namesize.Height);
								this.DrawSlider(g, newrect, mouse.YSensitivity, 0, 30);
								return;
							}
						}
					}
					break;
				default:
					g.DrawString(name, this.ControlNameFont, isassigned ? this.ControlNameBrush : this.ControlNameUnassignedBrush, rect, this.StringFormat);
					break;
			}
		}
		#endregion

		#region ShiftButton
		internal SizeF MeasureControlShiftButton(Graphics g, string name)
		{
			// The label is measured with " = " appended, as it is drawn, and the shift image's
			// width is added after it.
			SizeF namesize = g.MeasureString(name + " = ", this.ControlNameFont);
			return new SizeF(namesize.Width + Resource.ShiftImage.Size.Width + this.ControlPadding.Horizontal, namesize.Height + this.ControlPadding.Vertical);
		}

		internal void DrawControlShiftButton(Graphics g, RectangleF rect, string name)
		{
			// The background fills the whole block first, so the label and image are painted over
			// it.
			g.FillRectangle(this.ShiftButtonBackgroundBrush, rect);
			SizeF namesize = g.MeasureString(name + " = ", this.ControlNameFont);
			RectangleF newrect = new RectangleF(rect.Left, rect.Top, namesize.Width, namesize.Height);
			g.DrawString(name + " = ", this.ControlNameFont, this.ControlNameBrush, newrect, this.StringFormat);
			// The shift image starts right where the measured label ends, on the same top line.
			RectangleF imageRect = new RectangleF(rect.Left + namesize.Width, rect.Top, Resource.ShiftImage.Size.Width, Resource.ShiftImage.Size.Height);
			g.DrawImage(Resource.ShiftImage, imageRect);
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Disposes every font, brush and pen held, including ones assigned through the setters, so
		/// objects passed in become unusable after this call. The StringFormat is disposed too.
		/// </summary>
		public void Dispose()
		{
			// The fields keep their references after disposal, so the properties go on returning
			// disposed objects.
			if (this.m_brush_background != null)
				this.m_brush_background.Dispose();
			if (this.m_brush_commandname != null)
				this.m_brush_commandname.Dispose();
			if (this.m_brush_controlname != null)
				this.m_brush_controlname.Dispose();
			if (this.m_brush_controlname_unassigned != null)
				this.m_brush_controlname_unassigned.Dispose();
			if (this.m_brush_shiftbackground != null)
				this.m_brush_shiftbackground.Dispose();
			if (this.m_brush_shiftname != null)
				this.m_brush_shiftname.Dispose();
			if (this.m_brush_subtitle != null)
				this.m_brush_subtitle.Dispose();
			if (this.m_brush_title != null)
				this.m_brush_title.Dispose();
			if (this.m_pen_divider != null)
				this.m_pen_divider.Dispose();
			if (this.m_pen_header != null)
				this.m_pen_header.Dispose();
			if (this.m_sliderpen != null)
				this.m_sliderpen.Dispose();
			if (this.m_font_commandname != null)
				this.m_font_commandname.Dispose();
			if (this.m_font_controlname != null)
				this.m_font_controlname.Dispose();
			if (this.m_font_shiftname != null)
				this.m_font_shiftname.Dispose();
			if (this.m_font_subtitle != null)
				this.m_font_subtitle.Dispose();
			if (this.m_font_title != null)
				this.m_font_title.Dispose();
			if (this.m_fmt != null)
				this.m_fmt.Dispose();
		}
		#endregion

		#region Semi-private
		/// <summary>
		/// Label prefixes and suffixes, each with its own spacing, so text can be appended directly
		/// after them.
		/// </summary>
		private string m_pagenum = "Page ";
		private string m_mouse = " = Mouse";
		private string m_mousex = " = Mouse X";
		private string m_mousey = " = Mouse Y";
		private string m_docname = "SST Profile: ";
		/// <summary>
		/// Disposed by Dispose; its alignment is reset on each read through the StringFormat
		/// property.
		/// </summary>
		private StringFormat m_fmt = new StringFormat();
		/// <summary>
		/// The title and subtitle fonts and brushes are only exposed through properties here; the
		/// Measure and Draw methods of this class do not use them.
		/// </summary>
		private Font m_font_title = new Font("Tahoma", 24f, FontStyle.Bold);
		private Font m_font_subtitle = new Font("Tahoma", 18f, FontStyle.Regular);
		private Font m_font_shiftname = new Font("Arial", 14f, FontStyle.Bold);
		private Font m_font_controlname = new Font("Arial", 12f, FontStyle.Regular);
		private Font m_font_commandname = new Font("Arial", 10f, FontStyle.Regular);
		private Brush m_brush_title = new SolidBrush(Color.Black);
		private Brush m_brush_subtitle = new SolidBrush(Color.Black);
		private Brush m_brush_shiftname = new SolidBrush(Color.White);
		private Brush m_brush_background = new SolidBrush(Color.Gray);
		private Brush m_brush_controlname = new SolidBrush(Color.Black);
		private Brush m_brush_controlname_unassigned = new SolidBrush(Color.Gray);
		private Brush m_brush_shiftbackground = new SolidBrush(Color.LightGray);
		private Brush m_brush_commandname = new SolidBrush(Color.Black);
		private Pen m_pen_header = new Pen(Color.Black, 1f);
		private Pen m_pen_divider = new Pen(Color.Gray, 1f);
		private Pen m_sliderpen = new Pen(Color.Black, 3f);
		/// <summary>
		/// The four-unit paddings give each block 8 extra units of width and height, since
		/// Horizontal and Vertical sum both sides.
		/// </summary>
		private Padding m_shiftpadding = new Padding(4);
		private Padding m_controlpadding = new Padding(4);
		private int m_shiftcommandspacing = 4;
		#endregion
	}
}
