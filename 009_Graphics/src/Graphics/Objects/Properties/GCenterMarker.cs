/*
 * Stores a hidden center marker as fractions of an enclosing rectangle's width and height,
 * starting at (0.5, 0.5). Setting either fraction to any value other than 0.5 clears
 * PositionCenter, and GetAbsolutePositionX/Y turn the fractions back into coordinates for a given
 * rectangle.
 */
using System;

using System.Runtime.Serialization;
using System.ComponentModel;

using ConfigSuite;
using Graphics.Objects;
using Kernel;

namespace Graphics.Objects.Properties
{
	[DataContract(Namespace = "Graphics.Objects.Properties", Name = "GCenterMarker")]
	public class GCenterMarker : GLocation
	{
		[DataMember(Name = "PositionCenter")]
		private bool m_bPositionCenter = true;
		[DataMember(Name = "CenterX")]
		private double m_fCenterX;
		[DataMember(Name = "CenterY")]
		private double m_fCenterY;

		[DataMember(Name = "RotatedCenterCalculated")]
		private bool m_bRotatedCenterCalculated;


		#region construct / clone
		public GCenterMarker()
		{	CenterX		= 0.5;
			CenterY		= 0.5;
			m_bVisible	= false;
		}

		public GCenterMarker(double left, double top, double width, double height)
			:this()
		{	_Left	= left;
			_Top	= top;
			// The marker is 8 units wide, so left + 4 is its midpoint; for example, left 96 and
			// width 200 give (96 + 4) / 200 = 0.5.
			CenterX = (left + 4) / width;
			CenterY = (top + 4) / height;
		}
		#endregion

		#region InUndoRedo
		/// <summary>
		/// Passes the undo/redo flag down to the Left and Top objects so they are flagged the same
		/// way as the marker.
		/// </summary>
		public override bool	InUndoRedo
		{	get{ return m_bInUndoRedo; }
			set
			{	m_bInUndoRedo = value;
				Left.InUndoRedo = value;
				Top.InUndoRedo = value;
			}
		}
		#endregion
		#region Visible
		private bool	m_bVisible;
		public bool Visible
		{	get{ return m_bVisible; }
			set
			{	SetChanged("Visible");
				m_bVisible = value;
			}
		}
		#endregion
			
		[System.ComponentModel.Browsable(false)]
		public bool PositionCenter
		{	get{ return m_bPositionCenter; }
			set
			{	if(m_bPositionCenter!= value)
				{	m_bPositionCenter = value;
					SetChanged("PositionCenter");
				}
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double CenterX
		{	get{ return m_fCenterX; }
			set
			{	if(value!= 0.5)
				{	SetChanged("CenterX");
					m_fCenterX = value;
					PositionCenter = false;
				}
				else if(m_fCenterX!= value)
				{	SetChanged("CenterX");
					m_fCenterX		= value;
				}
			}
		}

		[System.ComponentModel.Browsable(false)]
		public double CenterY
		{	get{ return m_fCenterY; }
			set
			{	if(value!= 0.5)
				{	PositionCenter = false;
					SetChanged("CenterY");
					m_fCenterY = value;
				}
				else if(m_fCenterY!= value)
				{	SetChanged("CenterY");
					m_fCenterY		= value;
				}
			}
		}

		/// <summary>
		/// For example, with left 10, width 200 and CenterX 0.25, the result is 10 + 50 = 60.
		/// </summary>
		public double GetAbsolutePositionX(double left, double width)
		{	return left + m_fCenterX * width;
		}
		public double GetAbsolutePositionY(double top, double height)
		{	return top + m_fCenterY * height;
		}

		[System.ComponentModel.Browsable(false)]
		public bool RotatedCenterCalculated
		{	get { return m_bRotatedCenterCalculated; }
			set
			{	SetChanged("RotatedCenterCalculated");
				m_bRotatedCenterCalculated = value;
			}
		}

		/// <summary>
		/// This fixed size of 8 matches the +4 offset used in the four-argument constructor.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public int Width
		{	get{ return 8; }
		}
		[System.ComponentModel.Browsable(false)]
		public int Height
		{	get{ return 8; }
		}

		
		/// <summary>
		/// PositionCenter is assigned after CenterX and CenterY, so it overwrites the false their
		/// setters set for values other than 0.5 and keeps the source's flag.
		/// </summary>
		public object Clone()
		{	var Centermarker = new GCenterMarker()
			{	_Left					= _Left,
				_Top					= _Top,
				CenterX					= CenterX,
				CenterY					= CenterY,
				RotatedCenterCalculated	= RotatedCenterCalculated,
				PositionCenter			= PositionCenter,
			};
			return Centermarker;
		}

		#region IDisposable
		bool disposed;

		protected override void Dispose(bool disposing)
		{
			// Makes repeated Dispose calls reach the base only once.
			if(disposed) return;

			disposed = true;
			base.Dispose(disposing);
		}
		#endregion
	}
}
