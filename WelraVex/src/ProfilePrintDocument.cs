/*
 * Prints a profile in two phases. OnBeginPrint builds a flat list of items: a header for each
 * shift state, followed by one item for each control of the controller's control list. Each item's
 * measure and draw delegates call ProfileArtist. OnPrintPage draws the page heading, then as many
 * items as fit, starting from m_next, and sets HasMorePages. The artist lives from OnBeginPrint
 * until OnEndPrint or Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using SaiNode;
using SaiNode.Schema.SD;

namespace WelraVex
{
	/// <summary>
	/// Prints a profile: lays its shift states and controls out on pages with ProfileArtist.
	/// Each page has the device name as title, the profile's name and the page number; then,
	/// in one column, each shift state's header followed by every control of the controller
	/// with its assignment in that state.
	/// </summary>
	public class ProfilePrintDocument : PrintDocument
	{
		/// <summary>One block of the column: a shift header or a control.</summary>
		private sealed class Item
		{
			/// <summary>
			/// Headers take the full width and add spacing around them; controls do not.
			/// </summary>
			public bool							IsHeader;
			public Func<Graphics, SizeF>		Measure;
			public Action<Graphics, RectangleF>	Draw;
		}

		private readonly string			m_deviceName;
		private readonly Controller		m_controller;
		private readonly Profile		m_profile;
		private readonly ProfileHelper	m_helper;
		private readonly List<Item>		m_items = new List<Item>();
		/// <summary>
		/// Created per print job; the item delegates read this field when they run, so it must
		/// still be set while pages print.
		/// </summary>
		private ProfileArtist			m_artist;
		/// <summary>
		/// Index of the first item not yet drawn; it carries over from one page to the next.
		/// </summary>
		private int						m_next;
		private int						m_page;

		public ProfilePrintDocument(string deviceName, Controller controller, Profile profile)
		{
			this.m_deviceName = deviceName;
			this.m_controller = controller;
			this.m_profile = profile;
			this.m_helper = new ProfileHelper(profile);
		}

		protected override void OnBeginPrint(PrintEventArgs e)
		{
			base.OnBeginPrint(e);
			this.m_artist = new ProfileArtist();
			// Resets all state, so the same document can be printed more than once.
			this.m_items.Clear();
			this.m_next = 0;
			this.m_page = 0;

			// Without a control list only the shift headers are printed.
			ControlList list = this.m_controller.FindChildRecursive(ControlList.StaticTag) as ControlList;
			foreach (ShiftState state in this.m_profile.ShiftStates)
			{
				ShiftState shift = state;
				// The command's display name is looked up once, when the item is built.
				string cmd = this.m_helper.GetCommandName(shift.Command);
				this.Add(true, g => this.m_artist.MeasureShiftHeader(g, shift.Name, cmd, shift.Fallback), (g, r) => this.m_artist.DrawShiftHeader(g, r, shift.Name, cmd, shift.Fallback));
				if (list == null)
					continue;
				foreach (NodeControl control in list.Controls)
					this.AddControl(control, FindAssignment(shift, control.Index));
			}
		}

		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			base.OnPrintPage(e);
			Graphics g = e.Graphics;
			Rectangle bounds = e.MarginBounds;
			ProfileArtist artist = this.m_artist;
			// Incremented before drawing, so the first page shows 1.
			this.m_page++;

			SizeF size = g.MeasureString(this.m_deviceName, artist.DeviceNameFont);
			g.DrawString(this.m_deviceName, artist.DeviceNameFont, artist.DeviceNameBrush, new RectangleF(bounds.Left, bounds.Top, bounds.Width, size.Height), artist.StringFormat);
			float top = bounds.Top + size.Height;

			string docname = artist.DocumentName + this.m_profile.Name;
			string pagenum = artist.PageNumberString + this.m_page.ToString(CultureInfo.CurrentCulture);
			size = g.MeasureString(docname, artist.ProfilePageFont);
			SizeF numsize = g.MeasureString(pagenum, artist.ProfilePageFont);
			// The name's width leaves room for the page number, which is drawn at the right edge.
			g.DrawString(docname, artist.ProfilePageFont, artist.ProfilePageBrush, new RectangleF(bounds.Left, top, bounds.Width - numsize.Width, size.Height), artist.StringFormat);
			g.DrawString(pagenum, artist.ProfilePageFont, artist.ProfilePageBrush, new RectangleF(bounds.Right - numsize.Width, top, numsize.Width, numsize.Height), artist.StringFormat);
			top += Math.Max(size.Height, numsize.Height) + artist.ShiftCommandSpacing;

			// An item taller than a whole page is drawn anyway, cut off at the page's end.
			bool first = true;
			while (this.m_next < this.m_items.Count)
			{
				Item item = this.m_items[this.m_next];
				SizeF itemsize = item.Measure(g);
				// No gap before a header that opens a page.
				float gap = (item.IsHeader && !first) ? artist.ShiftCommandSpacing : 0;
				// The first item of a page is always drawn, so every page advances. Example: with
				// Bottom 1000, top 960, gap 10 and height 40, the total is 1010, so the item moves
				// to the next page.
				if (!first && top + gap + itemsize.Height > bounds.Bottom)
					break;
				// Control items are capped at the margin width.
				RectangleF rect = new RectangleF(bounds.Left, top + gap, item.IsHeader ? bounds.Width : Math.Min(itemsize.Width, bounds.Width), itemsize.Height);
				item.Draw(g, rect);
				top = rect.Bottom + (item.IsHeader ? artist.ShiftCommandSpacing : 0);
				this.m_next++;
				first = false;
			}
			// True while items remain, so the printing system requests another page.
			e.HasMorePages = this.m_next < this.m_items.Count;
		}

		protected override void OnEndPrint(PrintEventArgs e)
		{
			base.OnEndPrint(e);
			this.DisposeArtist();
		}

		protected override void Dispose(bool disposing)
		{
			// Only on an explicit Dispose; a finalizer call leaves the artist alone.
			if (disposing)
				this.DisposeArtist();
			base.Dispose(disposing);
		}

		private void DisposeArtist()
		{
			if (this.m_artist != null)
				this.m_artist.Dispose();
			this.m_artist = null;
		}

		private void Add(bool header, Func<Graphics, SizeF> measure, Action<Graphics, RectangleF> draw)
		{
			this.m_items.Add(new Item { IsHeader = header, Measure = measure, Draw = draw });
		}

		/// <summary>Adds a control: its definition from the control list, and its assignment in the shift state (null: none).</summary>
		private void AddControl(NodeControl control, NodeControl assignment)
		{
			string name = control.Name;
			// A control used as a shift button prints as such, whatever its assignment.
			if (Zalvazo.ProfileEditorControl.ShiftStateManager.IsShiftButton(this.m_profile, control.Hid))
			{
				this.Add(false, g => this.m_artist.MeasureControlShiftButton(g, name), (g, r) => this.m_artist.DrawControlShiftButton(g, r, name));
			}
			else if (control is ControlAxis)
			{
				ControlAxis axis = assignment as ControlAxis;
				// Assigned only when the axis has children; a missing assignment is replaced by an
				// empty ControlAxis so the artist still has an object.
				bool assigned = axis != null && axis.Children.Count > 0;
				axis = axis ?? new ControlAxis();
				this.Add(false, g => this.m_artist.MeasureControlAxis(g, name, axis, this.m_helper), (g, r) => this.m_artist.DrawControlAxis(assigned, g, r, name, axis, this.m_helper));
			}
			else if (control is ControlHat)
			{
				// Whether the hat has 8 ways comes from the controller's definition, not from the
				// assignment.
				bool way8 = ((ControlHat)control).Way8;
				ControlHat hat = assignment as ControlHat;
				bool assigned = hat != null && hat.Children.Count > 0;
				hat = hat ?? new ControlHat();
				this.Add(false, g => this.m_artist.MeasureControlHat(g, name, way8, hat, this.m_helper), (g, r) => this.m_artist.DrawControlHat(assigned, g, r, name, way8, hat, this.m_helper));
			}
			else
			{
				ControlButton button = assignment as ControlButton;
				bool assigned = button != null && !string.IsNullOrEmpty(button.Command);
				// For example, "Trigger" assigned a command prints as "Trigger = " followed by
				// that command's name.
				string text = assigned ? name + " = " + this.m_helper.GetCommandName(button.Command) : name;
				this.Add(false, g => this.m_artist.MeasureControlButton(g, text), (g, r) => this.m_artist.DrawControlButton(assigned, g, r, text));
			}
		}

		/// <summary>
		/// Returns the first child with a matching Index, or null when the shift state does not
		/// assign that control.
		/// </summary>
		private static NodeControl FindAssignment(ShiftState state, int index)
		{
			foreach (Base child in state)
			{
				NodeControl control = child as NodeControl;
				if (control != null && control.Index == index)
					return control;
			}
			return null;
		}
	}
}
