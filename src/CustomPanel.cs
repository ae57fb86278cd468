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
				brushShadow.Dispose();
			}
			
			// Draw border raised
			Rectangle clipDark = ClientRectangle;
			// The dark pass and the light pass use different clip areas: the dark colour shows on
			// the bottom and right sides of the outline, the light one on the top and left.
			clipDark.Height -= 4;
			clipDark.Width -= 4;
			clipDark.X += 4;
			clipDark.Y += 4;

			Pen penDark = new Pen(SystemColors.ControlDark);
			g.TranslateTransform(-1, -1);
			g.SetClip(clipDark);
			g.DrawPath(penDark, path);

			Rectangle clipLight = ClientRectangle;
			clipLight.Height -= 3;
			clipLight.Width -= 3;

			Pen penLight = new Pen(SystemColors.ControlLight);
			// Transforms accumulate: -1 and then +2 leaves the light pass one pixel down and right
			// of the path.
			g.TranslateTransform(2, 2);
			g.SetClip(clipLight);
			g.DrawPath(penLight, path);

			// Reset clip and transform so base painting gets an unaltered Graphics.
			g.ResetClip();
			g.ResetTransform();
			brush.Dispose();
			path.Dispose();
			penDark.Dispose();
			penLight.Dispose();

			// Call base implementation
			base.OnPaint(pe);
		}
	}
}
