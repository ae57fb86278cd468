using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FindIt.Preview
{
	public class PreviewScrollControl : System.Windows.Forms.ScrollableControl
	{
		private System.ComponentModel.Container components = null;

		private const int WM_HSCROLL = 0x0114;
		private const int WM_VSCROLL = 0x0115;

		private ScrollEventHandler HorzScrollValueChangedHandler;
		private ScrollEventHandler VertScrollValueChangedHandler;
		private KeyDownUpDownDelegate KeyDownUpDownHandler;
		private KeyDownLeftRightDelegate KeyDownLeftRightHandler;

		public PreviewScrollControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Double buffering with all painting in WM_PAINT and user paint reduces flicker;
			// Selectable lets the pane take focus so it receives arrow keys.
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.Selectable, true);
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
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		protected override void OnPaint( PaintEventArgs pe )
		{
			base.OnPaint( pe );
		}

		public event ScrollEventHandler HorzScrollValueChanged 
		{
			// Synchronized locks the instance, so concurrent add and remove calls cannot lose a
			// handler.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { HorzScrollValueChangedHandler = (ScrollEventHandler)Delegate.Combine( HorzScrollValueChangedHandler, value ); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { HorzScrollValueChangedHandler = (ScrollEventHandler)Delegate.Remove( HorzScrollValueChangedHandler, value ); }
		}

		public event ScrollEventHandler VertScrollValueChanged 
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { VertScrollValueChangedHandler = (ScrollEventHandler)Delegate.Combine( VertScrollValueChangedHandler, value ); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { VertScrollValueChangedHandler = (ScrollEventHandler)Delegate.Remove( VertScrollValueChangedHandler, value ); }
		}

		protected override void WndProc( ref Message m )
		{
			// The base class runs first, so the pane has already scrolled when listeners are told.
			base.WndProc( ref m );
			if( m.Msg == WM_HSCROLL && HorzScrollValueChangedHandler != null ) 
			{
				// The low word of wParam is the scroll request code and the high word is the thumb
				// position. For example, 0x00320005 gives ThumbTrack at position 50.
				uint wParam = (uint)m.WParam.ToInt32();
				HorzScrollValueChangedHandler( this, new ScrollEventArgs( GetEventType(wParam & 0xffff), (int)(wParam >> 16) ) );
			}
			else if( m.Msg == WM_VSCROLL && VertScrollValueChangedHandler != null ) 
			{
				uint wParam = (uint)m.WParam.ToInt32();
				VertScrollValueChangedHandler( this, new ScrollEventArgs( GetEventType(wParam & 0xffff), (int)(wParam >> 16) ) );
			}
		}

		/// <summary>
		/// The order must match the Win32 scroll request codes 0 to 8, because the code is used
		/// directly as the index.
		/// </summary>
		private static ScrollEventType[] _events = new ScrollEventType[] 
		{
			ScrollEventType.SmallDecrement,
			ScrollEventType.SmallIncrement,
			ScrollEventType.LargeDecrement,
			ScrollEventType.LargeIncrement,
			ScrollEventType.ThumbPosition,
			ScrollEventType.ThumbTrack,
			ScrollEventType.First,
			ScrollEventType.Last,
			ScrollEventType.EndScroll
		};

		/// <summary>
		/// Any code above 8 is reported as EndScroll.
		/// </summary>
		private ScrollEventType GetEventType( uint wParam )
		{
			if( wParam < _events.Length )
				return _events[wParam];
			else
				return ScrollEventType.EndScroll;
		}

		/// <summary>
		/// Adding the KeyDownUpDown event due to the inability to implicitly suppress any control/form events from this control
		/// </summary>
		public event KeyDownUpDownDelegate KeyDownUpDown 
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { KeyDownUpDownHandler = (KeyDownUpDownDelegate)Delegate.Combine( KeyDownUpDownHandler, value ); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { KeyDownUpDownHandler = (KeyDownUpDownDelegate)Delegate.Remove( KeyDownUpDownHandler, value ); }
		}

		/// <summary>
		/// Adding the KeyDownLeftRight event due to the inability to implicitly suppress any control/form events from this control
		/// </summary>
		public event KeyDownLeftRightDelegate KeyDownLeftRight 
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { KeyDownLeftRightHandler = (KeyDownLeftRightDelegate)Delegate.Combine( KeyDownLeftRightHandler, value ); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { KeyDownLeftRightHandler = (KeyDownLeftRightDelegate)Delegate.Remove( KeyDownLeftRightHandler, value ); }
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			bool handled = false;

			// 0x100 is WM_KEYDOWN and 0x104 is WM_SYSKEYDOWN, so arrows pressed with Alt are also
			// caught.
			if (msg.Msg == 0x100 || msg.Msg == 0x0104)
			{
				// KeyDown message

				switch (keyData)
				{
					case Keys.Down:
						// The flag is true for Up and Left, and false for Down and Right.
						this.KeyDownUpDownHandler(this,false);
						handled = true;
						break;

					case Keys.Up:
						this.KeyDownUpDownHandler(this,true);
						handled = true;
						break;

					case Keys.Left:
						this.KeyDownLeftRightHandler(this,true);
						handled = true;
						break;

					case Keys.Right:
						this.KeyDownLeftRightHandler(this,false);
						handled = true;
						break;
				}
			}
			// Returning true marks the arrow key as consumed so it goes no further; any other key
			// goes on to the parent and the form, whose menu takes its shortcuts.
			return handled || base.ProcessCmdKey(ref msg, keyData);
		}
	}
}
