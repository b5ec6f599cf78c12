namespace Elrora.Shared
{
	/// <summary>
	/// A kernel for <see cref="ImageEffects.Convolution"/>: the weights indexed [x, y], the divisor
	/// (Factor) and bias (Offset) applied to each weighted sum, and whether the kernel is run a
	/// second time along the other axis (IsIsotropic).
	/// </summary>
	public class ConvolutionMatrix
	{
		private int[,] _matrix;
		private int _factor;
		private int _offset;
		private bool _isIsotropic;

		public ConvolutionMatrix(int[,] matrix, int factor, int offset, bool isIsotropic)
		{
			_matrix = matrix;
			_factor = factor;
			_offset = offset;
			_isIsotropic = isIsotropic;
		}

		public int[,] Matrix
		{
			get { return _matrix; }
		}

		public int DimX
		{
			get { return _matrix.GetLength(0); }
		}

		public int DimY
		{
			get { return _matrix.GetLength(1); }
		}

		public int Factor
		{
			get { return _factor; }
		}

		public int Offset
		{
			get { return _offset; }
		}

		public bool IsIsotropic
		{
			get { return _isIsotropic; }
		}
	}
}
