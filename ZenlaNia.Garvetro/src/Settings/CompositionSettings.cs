using ZenlaNia.Drawing;
using ZenlaNia.Drawing.Printing;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// Describes the settings used by a Composition.
	/// </summary>
	public class CompositionSettings : GarvetroSettingsBase
	{
		/// <summary>
		/// These fields only cache the last value read or written; the provider's store is what
		/// holds the real values.
		/// </summary>
		private float _bottomMargin;

		private float _footerDistance;

		private float _headerDistance;

		private float _leftMargin;

		private float _rightMargin;

		private float _topMargin;

		/// <exclude />
		internal CompositionSettings(GarvetroSettingsProvider provider)
		: base( provider )
		{ }

		/// <summary>
		/// Gets or sets the bottom margin.
		/// </summary>
		/// <value>The bottom margin.</value>
		[DataMember()]
		[System.ComponentModel.DefaultValueAttribute(28.34646f)]
		public float BottomMargin
		{
			get
			{
				// float.MinValue marks an unset value and is replaced by the default; negative
				// values are clamped to 0.
				_bottomMargin = GetValue<float>();
				if( _bottomMargin == float.MinValue )
				{
					// The margins are in points: 28.34646 is 1 cm, 42.51968 is 1.5 cm and 56.69291
					// is 2 cm, at 72 points per inch.
					_bottomMargin = 28.34646f;
				}

				_bottomMargin = Math.Max( _bottomMargin, 0f );
				return _bottomMargin;
			} //get
			set
			{
				// Assigning float.MinValue restores the default, so that sentinel can never be
				// stored.
				if( value == float.MinValue )
				{
					value = 28.34646f;
				}

				// A negative value such as -5 is stored as 0.
				_bottomMargin = Math.Max( value, 0f );
				SetValue( _bottomMargin );
			} //set
		} //property BottomMargin

		/// <summary>
		/// Gets or sets the distance of the footer to the bottom.
		/// </summary>
		/// <value>The footer's distance.</value>
		[DataMember()]
		[System.ComponentModel.DefaultValueAttribute(42.51968f)]
		public float FooterDistance
		{
			get
			{
				_footerDistance = GetValue<float>();
				if( _footerDistance == float.MinValue )
				{
					_footerDistance = 42.51968f;
				}

				_footerDistance = Math.Max( _footerDistance, 0f );
				return _footerDistance;
			} //get
			set
			{
				if( value == float.MinValue )
				{
					value = 42.51968f;
				}

				_footerDistance = Math.Max( value, 0f );
				SetValue( _footerDistance );
			} //set
		} //property FooterDistance

		/// <summary>
		/// Gets or sets the distance of the header to the top.
		/// </summary>
		/// <value>The header's distance.</value>
		[DataMember()]
		[System.ComponentModel.DefaultValueAttribute(42.51968f)]
		public float HeaderDistance
		{
			get
			{
				_headerDistance = GetValue<float>();
				if( _headerDistance == float.MinValue )
				{
					_headerDistance = 42.51968f;
				}

				_headerDistance = Math.Max( _headerDistance, 0f );
				return _headerDistance;
			} //get
			set
			{
				if( value == float.MinValue )
				{
					value = 42.51968f;
				}

				_headerDistance = Math.Max( value, 0f );
				SetValue( _headerDistance );
			} //set
		} //property HeaderDistance

		/// <summary>
		/// Gets or sets the left margin.
		/// </summary>
		/// <value>The left margin.</value>
		[DataMember()]
		[System.ComponentModel.DefaultValueAttribute(56.69291f)]
		public float LeftMargin
		{
			get
			{
				_leftMargin = GetValue<float>();
				if( _leftMargin == float.MinValue )
				{
					_leftMargin = 56.69291f;
				}

				_leftMargin = Math.Max( _leftMargin, 0f );
				return _leftMargin;
			} //get
			set
			{
				if( value == float.MinValue )
				{
					value = 56.69291f;
				}

				_leftMargin = Math.Max( value, 0f );
				SetValue( _leftMargin );
			} //set
		} //property LeftMargin

		/// <summary>
		/// Gets or sets the right margin.
		/// </summary>
		/// <value>The right margin.</value>
		[DataMember()]
		[System.ComponentModel.DefaultValueAttribute(28.34646f)]
		public float RightMargin
		{
			get
			{
				_rightMargin = GetValue<float>();
				if( _rightMargin == float.MinValue )
				{
					_rightMargin = 28.34646f;
				}

				_rightMargin = Math.Max( _rightMargin, 0f );
				return _rightMargin;
			} //get
			set
			{
				if( value == float.MinValue )
				{
					value = 28.34646f;
				}

				_rightMargin = Math.Max( value, 0f );
				SetValue( _rightMargin );
			} //set
		} //property RightMargin

		/// <summary>
		/// Gets or sets the top margin.
		/// </summary>
		/// <value>The top margin.</value>
		[DataMember()]
		[System.ComponentModel.DefaultValueAttribute(28.34646f)]
		public float TopMargin
		{
			get
			{
				_topMargin = GetValue<float>();
				if( _topMargin == float.MinValue )
				{
					_topMargin = 28.34646f;
				}

				_topMargin = Math.Max( _topMargin, 0f );
				return _topMargin;
			} //get
			set
			{
				if( value == float.MinValue )
				{
					value = 28.34646f;
				}

				_topMargin = Math.Max( value, 0f );
				SetValue( _topMargin );
			} //set
		} //property TopMargin

		/// <exclude />
		internal DocumentMargins GetDocumentMargins() => new DocumentMargins( LeftMargin, TopMargin, RightMargin, BottomMargin, FooterDistance, HeaderDistance );

		/// <exclude />
		internal void LoadC4Settings( XmlReader r, Version version )
		{
			// Elements whose names are not listed are ignored; each value passes through the
			// setters, so it is clamped and defaulted.
			while( r.ReadToElement() )
			{
				switch( r.Name )
				{
					case "BottomMargin":
						BottomMargin = r.ReadElementContentAsFloat();
						break;
					case "FooterDistance":
						FooterDistance = r.ReadElementContentAsFloat();
						break;
					case "HeaderDistance":
						HeaderDistance = r.ReadElementContentAsFloat();
						break;
					case "LeftMargin":
						LeftMargin = r.ReadElementContentAsFloat();
						break;
					case "RightMargin":
						RightMargin = r.ReadElementContentAsFloat();
						break;
					case "TopMargin":
						TopMargin = r.ReadElementContentAsFloat();
						break;
				} //switch
			} //ENDWHILE
		} //LoadC4Settings()
	} //class CompositionSettings
}
