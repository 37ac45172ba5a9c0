/*
 * Draws a line graph of a fixed-length array of doubles, scaled between Min and Max. Each paint
 * renders into a fresh off-screen bitmap in a fixed order: background, then the optional grid with
 * Y labels, two semi-transparent gradient overlays, the trace and the axes. The bitmap is then
 * copied to the screen in one step. Every setter that affects the picture calls Invalidate so the
 * next paint uses it. AddValue rolls new samples in from the right, and ClearGraph blanks the
 * array with NaN, which paint skips.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Valmebex.Logger.PrimeProbe2.UI
{
	public class ProfileGraph : System.Windows.Forms.Control
	{
		private System.ComponentModel.Container components = null;
		private System.Drawing.Rectangle rcGraphClient;
		
		private System.Drawing.Bitmap bmp;
		/// <summary>
		/// Five sample values give a visible trace before any data is set; the array length sets
		/// how many points span the width.
		/// </summary>
		private double[] dblValues = new double[5]{14,17,13,15,18};
		private System.Collections.ArrayList alpoints = new ArrayList();
		private bool showAxis = true;
		private bool showGrid = true;
		private bool showAxisValues = true;
		/// <summary>
		/// These defaults are assigned directly, so they are not rounded to tens as the Max and Min
		/// setters round.
		/// </summary>
		private double m_dblDataMax = 1;
		private double m_dblDataMin = -20;

		private Brush brushBack = new SolidBrush(Color.Black);
		private Pen penAxis = new Pen(Color.Black);
		private Pen penGrid = new Pen(Color.LightGray);
		private Pen penTrace = new Pen(Color.LimeGreen,2.0f);

		public ProfileGraph()
		{
			// Round caps and a tiny miter limit keep the corners and ends of the 2-pixel trace
			// from drawing sharp points.
			penTrace.EndCap =  LineCap.Round;
			penTrace.StartCap =  LineCap.Round;
			penTrace.MiterLimit = 0.001f;

			InitializeComponent();
			// Together with the empty OnPaintBackground below, this leaves all drawing to OnPaint
			// with no separate background erase.
			SetStyle(ControlStyles.AllPaintingInWmPaint,true);
			SetStyle(ControlStyles.DoubleBuffer,true);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		protected override void OnPaddingChanged(EventArgs e)
		{
			base.OnPaddingChanged (e);
			Invalidate();
		}
		public override Color BackColor
		{
			get{return base.BackColor;}
			set
			{
				base.BackColor = value;
				// Replaces the brush that OnPaint uses to fill the background.
				brushBack = new SolidBrush(BackColor);
			}
		}

		public Color ColourAxis
		{
			get{return penAxis.Color;}
			set
			{
				penAxis.Color = value;
				Invalidate();
			}
		}

		public Color ColorTrace
		{
			get{return penTrace.Color;}
			set
			{
				penTrace.Color = value;
				Invalidate();
			}
		}

		public Color ColorGrid
		{
			get{return penGrid.Color;}
			set
			{
				penGrid.Color = value;
				Invalidate();
			}
		}

		public double Max
		{
			get{return m_dblDataMax;}
			set
			{
				// Rounds up to a multiple of ten, so 23 becomes 30 and 30 stays 30.
				this.m_dblDataMax = Math.Ceiling(value/10)*10;
				Invalidate();
			}
		}
		public double Min
		{
			get{return m_dblDataMin;}
			set
			{
				// Rounds down to a multiple of ten, so -13 becomes -20 and 7 becomes 0.
				this.m_dblDataMin = Math.Floor(value/10)*10;
				Invalidate();
			}
		}

		public double[] Values
		{
			get{return dblValues;}
			set
			{
				// The caller's array reference is kept. ClearGraph writes NaN into that same
				// array, while AddValue swaps in a new one.
				dblValues = value;
				Invalidate();
			}
		}
		public bool ShowAxis
		{
			get{return showAxis;}
			set
			{
				showAxis = value;
				Invalidate();
			}
		}

		public bool ShowGrid
		{
			get{return showGrid;}
			set
			{
				showGrid = value;
				Invalidate();
			}
		}

		public bool ShowAxisValues
		{
			get{return showAxisValues;}
			set
			{
				showAxisValues = value;
				Invalidate();
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Invalidate();
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			// Nothing is drawn when either dimension is below 20 pixels.
			if (Width < 20 || Height < 20)
				return;

			// A new bitmap and Graphics are made on every paint and the whole frame is drawn
			// off-screen, then copied to the control in one call at the end and released.
			bmp = new Bitmap(Width,Height);
			Graphics gfxBmp = Graphics.FromImage(bmp);

			SizeF sz;
			SizeF inc;
			// The left margin for Y labels is sized from Max formatted with one decimal.
			if(showAxisValues)
				sz = gfxBmp.MeasureString(m_dblDataMax.ToString("F1"),Font);
			else
				sz = gfxBmp.MeasureString("",Font);
			
			// The plot area is the client rectangle less padding and the label column; for
			// example, width 200 with no padding and a 30-pixel label gives X 30 and width 170.
			rcGraphClient = new Rectangle(this.ClientRectangle.X + Padding.Left + (int)sz.Width, 
											this.ClientRectangle.Y + Padding.Top, 
											this.ClientRectangle.Width - (Padding.Right + (ClientRectangle.X + Padding.Left + (int)sz.Width)),
											this.ClientRectangle.Height - (Padding.Bottom + ClientRectangle.Y + Padding.Top));

			gfxBmp.FillRectangle(brushBack,this.ClientRectangle);
			if(this.BackgroundImage != null)
				gfxBmp.DrawImage(this.BackgroundImage, 0 - this.Left , 0 - this.Top);


			// This is the data range mapped to the plot height; Max 30 and Min -20 give 50.
			double dScale = m_dblDataMax - m_dblDataMin;

			if(showGrid == true)
			{
				int nvalptx = rcGraphClient.X - (int)sz.Width;
				
				StringFormat stringFormat = new StringFormat();
				stringFormat.Alignment = StringAlignment.Far;
				int pIntervalEnd =	rcGraphClient.X + rcGraphClient.Width;
				
				// Draw Y axis 10% grid & axis values
				int i;
				double dValue, yVal;
				Rectangle rectAxisVal;
				double pY;
				Rectangle rcTemp;

				Brush brushAxisValues = new SolidBrush(this.ForeColor);
				// Draws eleven horizontal lines at 10% steps from the top, labelled Max down to
				// Min; a range of 50 reads 30, 25 and so on down to -20. Each line starts 4 pixels
				// left of the plot as a tick, and each label is right-aligned in the label column
				// and centred on its line.
				for(i=0; i <= 10 ; i ++)
				{
					dValue = dScale / 10;
					yVal = m_dblDataMax - (i * dValue);

					if( i == 0)
					{
						rcTemp = new Rectangle(nvalptx, rcGraphClient.Y - (int)(sz.Height/2),(int)sz.Width , (int)sz.Height);
						gfxBmp.DrawLine(this.penGrid,rcGraphClient.X - 4,rcGraphClient.Y,pIntervalEnd,rcGraphClient.Y);
						if(showAxisValues)
							gfxBmp.DrawString(yVal.ToString("F0"),this.Font,brushAxisValues, rcTemp,stringFormat);
					}
					else
					{
						pY	= (rcGraphClient.Height)	* (i/10.0);
						rectAxisVal = new Rectangle(nvalptx, rcGraphClient.Y + (int)pY - (int)(sz.Height/2), (int)sz.Width, (int)sz.Height);
						gfxBmp.DrawLine(this.penGrid,rcGraphClient.X - 4, rcGraphClient.Y + (int)pY, pIntervalEnd,rcGraphClient.Y + (int)pY);
						if(showAxisValues)
							gfxBmp.DrawString(yVal.ToString("F0"),this.Font,brushAxisValues, rectAxisVal, stringFormat);
					}
				}
				brushAxisValues.Dispose();
				
				// Draw X axis 5% grid
				double count = (rcGraphClient.Width * 0.05);

				for(i = rcGraphClient.X ; i < (rcGraphClient.X + rcGraphClient.Width) ; i = i + Math.Max(1, (int)count))
				{
					gfxBmp.DrawLine(this.penGrid, i,rcGraphClient.Y,i,rcGraphClient.Y + rcGraphClient.Height);
				}
			}
			
			// SourceOver blends the semi-transparent overlays onto the grid rather than replacing
			// it. The trace is drawn after them, so it is not tinted.
			gfxBmp.CompositingMode = CompositingMode.SourceOver;
			using(Brush brushShade = new LinearGradientBrush(this.ClientRectangle ,Color.FromArgb(100,Color.White),Color.FromArgb(100,Color.Navy),LinearGradientMode.Horizontal))
				gfxBmp.FillRectangle(brushShade,this.ClientRectangle);
			using(Brush brushShade = new LinearGradientBrush(this.ClientRectangle ,Color.FromArgb(150,Color.LightBlue),Color.FromArgb(100,Color.DarkBlue),LinearGradientMode.Vertical))
				gfxBmp.FillRectangle(brushShade,this.ClientRectangle);

			if(dblValues != null)
			{
				gfxBmp.SmoothingMode = SmoothingMode.AntiAlias;
				alpoints.Clear();
				// Spacing puts the first point on the left edge and the last on the right; five
				// values over width 170 give 42.5 pixels.
				float fXinc = (float)rcGraphClient.Width / (float)(dblValues.Length - 1);
				for(int i = 0; i < dblValues.Length; i++)
				{
					// NaN entries add no point, so the line joins the nearest drawn neighbours
					// instead of breaking.
					if(!Double.IsNaN(dblValues[i]))
					{
						// Gives the value as a percent of the range; 15 with Min -20 and range 50
						// gives 70, placed 70% of the height up from the bottom.
						double dY = (((dblValues[i]- m_dblDataMin) / dScale) * 100);

						// Calculate X
						long iX = (long)((i) * fXinc);
						iX += rcGraphClient.Left;

						// calculate Y
						alpoints.Add(new Point((int)iX ,rcGraphClient.Height + rcGraphClient.Y - (int)(rcGraphClient.Height / 100.0 * dY)));
					}
				}
				// DrawLines needs at least two points, so zero or one valid value draws no trace.
				if(alpoints.Count > 1)
				{
					Point[] ap= new Point[alpoints.Count];
					alpoints.CopyTo(ap);
					gfxBmp.DrawLines(this.penTrace,ap);
				}
			}

			if(showAxis == true)
			{
				gfxBmp.DrawLine(this.penAxis,rcGraphClient.X,rcGraphClient.Y,rcGraphClient.X,rcGraphClient.Y + rcGraphClient.Height);
				gfxBmp.DrawLine(this.penAxis,rcGraphClient.X,rcGraphClient.Y + rcGraphClient.Height,rcGraphClient.X + rcGraphClient.Width ,rcGraphClient.Y + rcGraphClient.Height);
			}

			e.Graphics.DrawImage(bmp,this.ClientRectangle.X,this.ClientRectangle.Y);			
			gfxBmp.Dispose();
			bmp.Dispose();
		}

		/// <summary>
		/// Fills the existing array with NaN in place, so no trace appears until two values have
		/// been added.
		/// </summary>
		public void ClearGraph()
		{
			if(dblValues != null)
			{
				for(int i = 0; i < dblValues.Length; i++)
					dblValues[i] = Double.NaN;
			}
			Invalidate();
		}
		/// <summary>
		/// Shifts every value one place left, drops the oldest and puts the new value last, so the
		/// array length and graph width stay fixed. A null or empty array, which paint and clear
		/// accept too, takes no value.
		/// </summary>
		public void AddValue(double dblValue)
		{
			if(dblValues == null || dblValues.Length == 0)
				return;
			double[] dblTemp = new double[dblValues.Length];
			dblValues.CopyTo(dblTemp,0);
			for(int i = 0; i < dblTemp.Length - 1; i++)
				dblTemp[i] = dblTemp[i+1];
			dblTemp[dblTemp.Length - 1] = dblValue;
			dblValues = dblTemp;
			Invalidate();
		}
	}
}
