using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

namespace FindIt {
	/// <summary>
	/// Panel that fills its client area with RoundedColor inside a rounded outline, adds an
	/// optional drop shadow, and draws a two-tone raised border.
	/// </summary>
	public class CustomPanel : System.Windows.Forms.Panel {
		private System.Drawing.Color _roundedColor;
		private System.Drawing.Rectangle _dropShadowRect;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Color RoundedColor {
			get { return _roundedColor; }
			set { _roundedColor = value; }
		}

		public Rectangle DropShadowRect {
			get { return _dropShadowRect; }
			set { _dropShadowRect = value; }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe) {
			Graphics g = pe.Graphics;
			
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			
			SolidBrush brush = new SolidBrush(_roundedColor);
			// A radius of 10 makes each corner arc a 20 by 20 square cut from the client
			// rectangle.
			GraphicsPath path = CommonUtils.GetRoundedRectanglePath(this.ClientRectangle, 10);
			
			g.FillPath(brush, path);

			// If provided, draw a drop shadow
			if (!_dropShadowRect.IsEmpty) {
				Rectangle rectShadow = _dropShadowRect;
				// The shadow is painted 3 pixels right and down of DropShadowRect, on top of the
				// fill already drawn.
				rectShadow.Offset(3, 3);
				SolidBrush brushShadow = new SolidBrush(Color.FromArgb(140, 0, 0, 0));
				g.FillRectangle(brushShadow, rectShadow);
			}
			
			// Draw border raised
			Rectangle clipLight = ClientRectangle;
			// The light pass and the dark pass use different clip areas, so each colour shows on
			// different sides of the outline.
			clipLight.Height -= 4;
			clipLight.Width -= 4;
			clipLight.X += 4;
			clipLight.Y += 4;

			Pen penLight = new Pen(SystemColors.ControlLight);
			g.TranslateTransform(-1, -1);
			g.SetClip(clipLight);
			g.DrawPath(penLight, path);

			Rectangle clipDark = ClientRectangle;
			clipDark.Height -= 3;
			clipDark.Width -= 3;

			Pen penDark = new Pen(SystemColors.ControlDark);
			// Transforms accumulate: -1 and then +2 leaves the dark pass one pixel down and right
			// of the path.
			g.TranslateTransform(2, 2);
			g.SetClip(clipDark);
			g.DrawPath(penDark, path);

			// Reset clip and transform so base painting gets an unaltered Graphics.
			g.ResetClip();
			g.ResetTransform();

			// Call base implementation
			base.OnPaint(pe);
		}
	}
}
