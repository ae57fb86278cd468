// Stand-in for TalviLia.WinForms.ImageButton, a third-party picture button that this machine
// lacks. Only the members that the program calls: it draws one of its pictures by state.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalviLia.WinForms
{
	public class ImageButton : Control
	{
		private bool _checked;
		private bool _mouseOver;
		private bool _pressed;

		public bool AllowDrag { get; set; }
		public Image NormalDisabledImage { get; set; }
		public Image NormalEnterImage { get; set; }
		public Image NormalLeaveImage { get; set; }
		public Image NormalPressImage { get; set; }
		public Image CheckedDisabledImage { get; set; }
		public Image CheckedEnterImage { get; set; }
		public Image CheckedLeaveImage { get; set; }
		public Image CheckedPressImage { get; set; }

		public bool Checked
		{
			get { return _checked; }
			set { _checked = value; Invalidate(); }
		}

		public ImageButton()
		{
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Image image;
			if (!Enabled)
				image = _checked ? CheckedDisabledImage : NormalDisabledImage;
			else if (_pressed)
				image = _checked ? CheckedPressImage : NormalPressImage;
			else if (_mouseOver)
				image = _checked ? CheckedEnterImage : NormalEnterImage;
			else
				image = _checked ? CheckedLeaveImage : NormalLeaveImage;
			if (image != null)
				e.Graphics.DrawImage(image, ClientRectangle);
			base.OnPaint(e);
		}

		protected override void OnMouseEnter(EventArgs e) { _mouseOver = true; Invalidate(); base.OnMouseEnter(e); }
		protected override void OnMouseLeave(EventArgs e) { _mouseOver = false; Invalidate(); base.OnMouseLeave(e); }
		protected override void OnMouseDown(MouseEventArgs e) { _pressed = true; Invalidate(); base.OnMouseDown(e); }
		protected override void OnMouseUp(MouseEventArgs e) { _pressed = false; Invalidate(); base.OnMouseUp(e); }
		protected override void OnEnabledChanged(EventArgs e) { Invalidate(); base.OnEnabledChanged(e); }
	}
}
