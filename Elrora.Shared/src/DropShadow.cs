using System;
using System.ComponentModel;
using System.Drawing;

namespace Elrora.Shared
{
	/// <summary>
	/// Describes the blurred shadow that <see cref="ImageEffects"/> draws under text and images:
	/// its blur size, offset, colour and opacity (0 to 255). Every change raises
	/// <see cref="Changed"/>, so a <see cref="ShadowLabel"/> repaints.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class DropShadow
	{
		private const bool DefaultVisible = true;
		private const int DefaultSize = 6;
		private const int DefaultOffset = 2;
		private const int DefaultOpacity = 128;
		private static readonly Color DefaultColor = Color.Black;

		private bool _visible = DefaultVisible;
		private int _size = DefaultSize;
		private int _offsetX = DefaultOffset;
		private int _offsetY = DefaultOffset;
		private Color _color = DefaultColor;
		private int _opacity = DefaultOpacity;

		public event EventHandler Changed;

		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; OnChanged(); }
		}

		public int Size
		{
			get { return _size; }
			set { _size = value; OnChanged(); }
		}

		public int OffsetX
		{
			get { return _offsetX; }
			set { _offsetX = value; OnChanged(); }
		}

		public int OffsetY
		{
			get { return _offsetY; }
			set { _offsetY = value; OnChanged(); }
		}

		public Color Color
		{
			get { return _color; }
			set { _color = value; OnChanged(); }
		}

		public int Opacity
		{
			get { return _opacity; }
			set { _opacity = value; OnChanged(); }
		}

		/// <summary>
		/// Whether any value differs from its default.
		/// </summary>
		public bool ShouldSerialize()
		{
			return _visible != DefaultVisible || _size != DefaultSize || _offsetX != DefaultOffset ||
				_offsetY != DefaultOffset || _color != DefaultColor || _opacity != DefaultOpacity;
		}

		/// <summary>
		/// Restores every default value and raises <see cref="Changed"/> once.
		/// </summary>
		public void Reset()
		{
			_visible = DefaultVisible;
			_size = DefaultSize;
			_offsetX = DefaultOffset;
			_offsetY = DefaultOffset;
			_color = DefaultColor;
			_opacity = DefaultOpacity;
			OnChanged();
		}

		protected virtual void OnChanged()
		{
			if(Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}
}
