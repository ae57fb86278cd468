/*
 * Draws a button from up to four pictures chosen by state. The mouse overrides set _mouseOver and
 * _pressed and call Invalidate, and OnPaint then picks the picture for the current state and
 * stretches it over the client area. The image setters also call Invalidate, so a picture swapped
 * at run time shows at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FindIt
{
	/// <summary>
	/// A button drawn from pictures: Image normally, HighlightImage under the pointer, ClickImage
	/// while pressed and DisabledImage when disabled. Image stands in for any that is null.
	/// </summary>
	public class CustomButton : Control
	{
		private Image _image;
		private Image _highlightImage;
		private Image _clickImage;
		private Image _disabledImage;
		private bool _mouseOver;
		private bool _pressed;

		public Image Image
		{
			get { return _image; }
			set { _image = value; Invalidate(); }
		}

		public Image HighlightImage
		{
			get { return _highlightImage; }
			set { _highlightImage = value; Invalidate(); }
		}

		public Image ClickImage
		{
			get { return _clickImage; }
			set { _clickImage = value; Invalidate(); }
		}

		public Image DisabledImage
		{
			get { return _disabledImage; }
			set { _disabledImage = value; Invalidate(); }
		}

		public CustomButton()
		{
			// With UserPaint, OnPaint does all of the drawing, and double buffering keeps each
			// repaint from flickering.
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Disabled outranks pressed, which outranks hover. For example, an enabled, pressed
			// button under the pointer shows ClickImage, or shows Image when ClickImage is null.
			Image image = null;
			if (!Enabled)
			{
				image = _disabledImage;
			}
			else if (_pressed)
			{
				image = _clickImage;
			}
			else if (_mouseOver)
			{
				image = _highlightImage;
			}
			if (image == null)
			{
				image = _image;
			}
			if (image != null)
			{
				e.Graphics.DrawImage(image, ClientRectangle);
			}
			base.OnPaint(e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			_mouseOver = true;
			Invalidate();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			_mouseOver = false;
			Invalidate();
			base.OnMouseLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Only the left button counts as a press, so a right click keeps the normal or hover
			// picture.
			_pressed = (e.Button == MouseButtons.Left);
			Invalidate();
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			_pressed = false;
			Invalidate();
			base.OnMouseUp(e);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			Invalidate();
			base.OnEnabledChanged(e);
		}
	}
}
