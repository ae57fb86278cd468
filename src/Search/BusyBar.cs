/*
 * Draws an animated busy indicator. Setting IsActive starts or stops a 250 ms timer; each tick
 * moves a gradient offset 5 pixels and repaints, and OnPaint draws the plain background, adding
 * the moving gradient and a border only while active.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace FindIt.Search
{
	/// <summary>
	/// Summary description for BusyBar.
	/// </summary>
	public class BusyBar : System.Windows.Forms.Panel
	{
		private System.ComponentModel.Container components = null;
		private bool _isActive;
		private System.Windows.Forms.Timer _timer;
		private int _graphicInterval;

		public bool IsActive
		{
			get { return _isActive; }
			set { 
				_isActive = value;
				if ( _isActive )
				{
					_graphicInterval = 0;
					_timer.Enabled = true;
					_timer.Start();
				}
				else
				{
					_timer.Enabled = false;
					_timer.Stop();
					// Update handles any pending paint before Invalidate asks for one more, which
					// redraws the bar as plain background.
					Update();
					Invalidate();
				}
			}
		}		

		public BusyBar()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			_isActive = false;

			// Passing components makes the timer disposed along with the container in Dispose.
			_timer = new System.Windows.Forms.Timer(components);
			_timer.Interval = 250;
			_timer.Enabled = false;
			_graphicInterval = 0;
			_timer.Tick += new EventHandler( this.timer_Tick );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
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
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		protected void timer_Tick( Object sender, EventArgs e )
		{
			_graphicInterval += 5;
			// Wraps the offset: at width 100 it reaches 105 on the 21st tick and returns to 0, so
			// one sweep takes about 5.25 seconds.
			if ( _graphicInterval > this.ClientRectangle.Width )
				_graphicInterval = 0;

			Update();
			Invalidate();
		}

		protected override void OnPaint( PaintEventArgs pe )
		{
			pe.Graphics.Clear( Color.FromArgb(128, 160, 200) );

			if ( _isActive )
			{
				// The brush starts at the offset and spans the full width, with its darkest color
				// halfway; at width 200 and offset 50 the dark band sits at x = 150, and the tiled
				// brush repeats the pattern across the rest of the fill.
				Rectangle fadeRect = new Rectangle( _graphicInterval, 0, ClientRectangle.Width, ClientRectangle.Height );
				LinearGradientBrush lgb0 = new LinearGradientBrush(fadeRect, 
					Color.FromArgb(60, 90, 130), Color.FromArgb(250, 250, 253), 
					0.0f, false);
				Color[] colors0 = 
				{
					Color.FromArgb(250, 250, 253),
					Color.FromArgb(60, 90, 130), 
					Color.FromArgb(250, 250, 253)					
				};

				float[] pos0 = 
				{
					0.0f,
					0.5f,
					1.0f
				};

				ColorBlend blend0 = new ColorBlend();
				blend0.Colors = colors0;
				blend0.Positions = pos0;
				lgb0.InterpolationColors = blend0;

				Rectangle titleRect = new Rectangle(0,0,ClientRectangle.Width,ClientRectangle.Height);
				pe.Graphics.FillRectangle(lgb0,titleRect);

				Pen borderDark = new Pen(Color.FromArgb(80, 80, 80));
				Pen borderLight = new Pen(Color.LightGray);
				// A one-pixel pen draws right and bottom edges one pixel outside the rectangle, so
				// the dark border shows on the left and top and, after the offset, the light one
				// on the right and bottom.
				Rectangle rect = this.ClientRectangle;
				pe.Graphics.DrawRectangle(borderDark, rect);
				rect.Offset(-1, -1);
				pe.Graphics.DrawRectangle(borderLight, rect);
				lgb0.Dispose();
				borderDark.Dispose();
				borderLight.Dispose();
			}

			base.OnPaint( pe );
		}
	}
}
