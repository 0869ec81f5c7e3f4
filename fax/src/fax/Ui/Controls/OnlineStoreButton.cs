/*
 * Paints a rounded, filled button with a 27x24 image centred above centred text, and switches
 * between three looks driven by mouse events. Enter and up set MouseOver, down sets Clicked and
 * leave sets Normal; each change invalidates, so OnPaint redraws from _State. Setting Image also
 * builds a grey copy that is drawn while the control is disabled. OnClick passes a click on only
 * while the state is Clicked.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace fax.Ui.Controls
{
    class OnlineStoreButton : System.Windows.Forms.Control 
    {
        private enum _States { Normal, MouseOver, Clicked }
        /// <summary>
        /// Written only by the mouse handlers and read by OnPaint to pick the look.
        /// </summary>
        private _States _State = _States.Normal;

		private Color borderColor = Color.Green;
		private Color groundColor = Color.White;

		private Image image_enabled;
		/// <summary>
		/// Owned by this control: it is disposed whenever Image is set again, unlike image_enabled,
		/// which belongs to the caller.
		/// </summary>
		private Image image_not_enabled;
		
		//
		// Properties
		//
		public Color GroundColor
		{
			get { return this.groundColor; }
			set { this.groundColor = value; Invalidate(); }
		}

		public Color BorderColor
		{
			get { return this.borderColor; }
			set { this.borderColor = value; Invalidate(); }
		}

		public Image Image
		{
			get { return this.image_enabled; }
			set	
			{ 
				// The old grey copy is disposed before the new one is made; new Bitmap(value)
				// gives GrayScale its own bitmap to draw on, so the caller's image is left
				// unchanged.
				this.image_enabled = value;
				if (this.image_not_enabled != null)
					this.image_not_enabled.Dispose();
				if (value != null)
				{ this.image_not_enabled = GrayScale(new Bitmap(value));}
				else
				{ this.image_not_enabled = value; }
				Invalidate(); 
			}
		}
				
		//
		// constructor
		//
		public OnlineStoreButton() : base()
		{
			this.BackColor = Color.White;
		}

		//
		// OnPaint
		//
		protected override void OnPaint( PaintEventArgs e )
		{
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			
			// define vars
			Image img = null;
			// sz is the single-line text size, used to decide whether the text takes one or two
			// lines. The image's x start centres its 27-pixel width, e.g. width 100 gives (100 -
			// 27) / 2 = 36.
			SizeF sz = e.Graphics.MeasureString( Text, this.Font );
			
			//calculate the position of the image
			int imgxstart = (this.ClientRectangle.Width - 27) / 2;
			// calculate text height of 2 line
			int imgystart = 0;

			// Example: Height 80 with a 13-pixel line that fits gives imgystart
			// (80 - 24 - 13) / 2 + 2 = 23.
			if( this.Width - 20 > (int)sz.Width )
			{ imgystart = (int)((this.Height - 24 - sz.Height)/2) + 2; }
			else
			{ imgystart = (int)((this.Height - 24 - (sz.Height * 2))/2) + 2; }

			// Centres each text line horizontally inside its layout rectangle.
			StringFormat stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Center;

			SolidBrush brush = new SolidBrush(this.groundColor);

			// Four 30-pixel circles at the corners plus two overlapping rectangles fill a rounded
			// shape in GroundColor; the corner areas outside it keep BackColor.
			e.Graphics.FillEllipse(brush,  2, 2, 30,30 );
			e.Graphics.FillEllipse(brush, this.Width - 33, 2, 30, 30 );
			e.Graphics.FillEllipse(brush,  2, this.Height - 33, 30, 30 );
			e.Graphics.FillEllipse(brush, this.Width - 33, this.Height - 33, 30, 30 );
			e.Graphics.FillRectangle(brush, 16, 2, this.Width - 30, this.Height - 3 );
			e.Graphics.FillRectangle(brush, 2, 16, this.Width - 3, this.Height - 30 );
			brush.Dispose();

			if( this.Enabled == true )
			{
				// ForeColor is set during painting, so any value assigned from outside is replaced
				// on the next paint.
				ForeColor = SystemColors.ControlText;
				
				// define image
				img = image_enabled;
				// Normal and MouseOver draw the same; MouseOver and Clicked also show the hand
				// cursor.
				switch( _State )
				{
					case _States.Normal:
						// draw image
						if( img != null )
						{ e.Graphics.DrawImage( img, imgxstart, imgystart, 27, 24 ); }
						// draw text itself.
						e.Graphics.DrawString( Text, Font, SystemBrushes.FromSystemColor(this.ForeColor), new Rectangle(10, imgystart + 24 + 1, this.Width - 20, (int)sz.Height * 2 ), stringFormat );
						break;
					case _States.MouseOver:
						// draw image
						if( img != null )
						{ e.Graphics.DrawImage( img, imgxstart, imgystart, 27, 24 ); }
						// draw text itself.
						e.Graphics.DrawString( Text, Font, SystemBrushes.FromSystemColor(this.ForeColor), new Rectangle(10, imgystart + 24 + 1, this.Width - 20, (int)sz.Height * 2 ), stringFormat );
						Cursor = Cursors.Hand;
						break;
					// The pressed look shifts both image and text one pixel down and right.
					case _States.Clicked:
						// draw image
						if( img != null )
						{ e.Graphics.DrawImage( img, imgxstart + 1, imgystart + 1, 27, 24 ); }
						// draw text itself.
						e.Graphics.DrawString( Text, Font, SystemBrushes.FromSystemColor(this.ForeColor), new Rectangle(11, imgystart + 24 + 2, this.Width - 20, (int)sz.Height * 2 ), stringFormat );
						Cursor = Cursors.Hand;
						break;
				}
			}
			else
			{
				// While disabled, the text uses GrayText and the grey image copy is drawn; a null
				// Image draws nothing.
				this.ForeColor = SystemColors.GrayText;
				// define vars
				img = image_not_enabled;
				// The border is drawn grey below; the stored border colour is kept.

				// draw image
				if( img != null )
				{ e.Graphics.DrawImage( img, imgxstart, imgystart, 27, 24 ); }
				// draw text itself.
				e.Graphics.DrawString( Text, Font, SystemBrushes.FromSystemColor(this.ForeColor), new Rectangle(10, imgystart + 24 + 1, this.Width - 20, (int)sz.Height * 2 ), stringFormat );
			}
			
			stringFormat.Dispose();
			// A 2-pixel border in BorderColor, or GrayText while disabled.
			Pen LightLinePen = new Pen( this.Enabled ? this.BorderColor : SystemColors.GrayText, 2f );
			// Each arc is a quarter of a 30-pixel corner circle; angles run clockwise from three
			// o'clock, so 180-270 is the top left, 270-360 the top right, 90-180 the bottom left
			// and 0-90 the bottom right.
			e.Graphics.DrawArc( LightLinePen, 1, 1, 30, 30, 180f, 90f );
			e.Graphics.DrawArc( LightLinePen, this.Width - 32, 1, 30, 30, 270f, 90f );
			e.Graphics.DrawArc( LightLinePen, 1, this.Height - 32, 30, 30, 90f, 90f );
			e.Graphics.DrawArc( LightLinePen, this.Width - 32, this.Height - 32, 30, 30, 0f, 90f );


			// The straight edges join the arc ends about 16 pixels in from each corner.
			e.Graphics.DrawLine( LightLinePen, 16, 1, this.Width - 15, 1 );
			e.Graphics.DrawLine( LightLinePen, 1, 16, 1, this.Height - 15 );
			e.Graphics.DrawLine( LightLinePen, this.Width - 2, 16, this.Width - 2, this.Height - 15 );
			e.Graphics.DrawLine( LightLinePen, 16, this.Height - 2, this.Width - 15, this.Height - 2 );
			LightLinePen.Dispose();

			}
		
		//
		// OnMouseLeave
		//
		protected override void OnMouseLeave( EventArgs e )
		{
			// While disabled, the mouse handlers neither change the state nor call the base
			// handler, so the matching events are not raised.
			if ( this.Enabled )
			{
				_State = _States.Normal;
				Invalidate();
				base.OnMouseLeave(e);
			}
		}

		//
		// OnMouseEnter
		//
		protected override void OnMouseEnter( EventArgs e )
		{
			if (this.Enabled)
			{
				_State = _States.MouseOver;
				Invalidate();
				base.OnMouseEnter(e);
			}
		}
		//
		// OnMouseUp
		//
		protected override void OnMouseUp( MouseEventArgs e )
		{
			if (this.Enabled)
			{
				// Releasing the button goes back to MouseOver, not Normal.
				_State = _States.MouseOver;
				Invalidate();
				base.OnMouseUp(e);
			}
		}
		
		//
		// OnMouseDowm
		//
		protected override void OnMouseDown( MouseEventArgs e )
		{
			if (this.Enabled)
			{
				_State = _States.Clicked;
				Invalidate();
				base.OnMouseDown(e);
			}
		}

		//
		// OnClick
		//
		protected override void OnClick( EventArgs e )
		{
			// A click arriving in any other state is swallowed and Click is not raised.
			if (this.Enabled == true && _State == _States.Clicked)
			{ base.OnClick (e); }
		}

		/// <summary>
		/// Draws the bitmap onto itself through a colour matrix that sets red, green and blue to
		/// the same weighted sum of the source channels; the bitmap passed in is changed and
		/// returned.
		/// </summary>
		private Bitmap GrayScale(Bitmap bmp) 
		{
			Graphics g = Graphics.FromImage(bmp);
			System.Drawing.Imaging.ColorMatrix colorMatrix = new System.Drawing.Imaging.ColorMatrix(
                new float[][]
                    {
                        new float[] {.3f, .3f, .3f, 0, 0},
                        new float[] {.59f, .59f, .59f, 0, 0},
                        new float[] {.11f, .11f, .11f, 0, 0},
                        new float[] {0, 0, 0, 1, 0, 0},
                        new float[] {0, 0, 0, 0, 1, 0},
                        new float[] {0, 0, 0, 0, 0, 1}
                    });

			System.Drawing.Imaging.ImageAttributes attr= new System.Drawing.Imaging.ImageAttributes();

			attr.SetColorMatrix(colorMatrix);
			g.DrawImage(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height),
						0, 0, bmp.Width, bmp.Height,GraphicsUnit.Pixel, attr);

			// Only the Graphics is disposed here; the returned bitmap stays alive for the caller.
			g.Dispose();
			return bmp;
		}

    }
}
