/*
 * Provides GDI+ bitmap and text effects: cropping, uniform opacity, recolouring, convolution
 * blurs, drop shadows, colour tweaks and hex colour strings. Shadows are made by drawing text or
 * an image into a padded 32-bit bitmap, recolouring it, blurring it with a cached Gaussian matrix
 * through Convolution, and then drawing it under the real content with alpha scaled by a colour
 * matrix. Convolution reads and writes locked pixel memory through pointers and clamps results
 * through a shared lookup table built once in the static constructor. The Gaussian cache is a
 * static dictionary filled under a lock on the type, so matrices are shared across all callers.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Collections.Specialized;
using System.Security;
using System.Threading;

namespace Elrora.Shared
{
	#region ImageEffects

	public sealed class ImageEffects
	{
		/// <summary>
		/// Cache of Gaussian matrices keyed by the boxed float amount, filled only inside
		/// CreateGaussianMatrix under the type lock.
		/// </summary>
		private static HybridDictionary _gaussianMatrices = new HybridDictionary(64);
		/// <summary>
		/// 5x5 identity colour matrix; callers copy it into a new ColorMatrix and then change only
		/// element [3,3], the alpha scale.
		/// </summary>
		private static float[][] _identityMatrix = new float[][]
			{
				new float[5]{1, 0, 0, 0, 0},
				new float[5]{0, 1, 0, 0, 0},
				new float[5]{0, 0, 1, 0, 0},
				new float[5]{0, 0, 0, 1, 0},
				new float[5]{0, 0, 0, 0, 1},		
			};
		/// <summary>
		/// Clamp table of 768 entries where index i holds i - 255 limited to 0..255; Convolution
		/// points at entry 255 so a signed result t reads as ptr[t], e.g. -10 gives 0, 100 gives
		/// 100, 300 gives 255.
		/// </summary>
		private static readonly byte[] ClipTable;

		private ImageEffects() {}

		static ImageEffects()
		{
			ClipTable = new byte[768];
			for(int i = 0; i < 768; i++)
			{
				int value = i - 255;
				ClipTable[i] = (byte)(value < 0 ? 0 : (value > 255 ? 255 : value));
			}
		}

		#region Clone
		/// <summary>
		/// When bounds cover the whole source, a plain Clone is returned and format is ignored;
		/// otherwise the region is drawn into a new bitmap of the requested format, and null is
		/// returned if drawing throws.
		/// </summary>
		public static Bitmap Clone(Bitmap source, Rectangle bounds, PixelFormat format)
		{
			if(bounds.X == 0 &&
				bounds.Y == 0 &&
				bounds.Width == source.Width &&
				bounds.Height == source.Height)
			{
				return source.Clone() as Bitmap;
			}
			 
			Bitmap newImage = new Bitmap(bounds.Width, bounds.Height, format);

			try
			{
				using(Graphics g = Graphics.FromImage(newImage))
				{ 
					// Source rectangle is bounds, destination is the new bitmap's origin, so the
					// cropped region lands at (0,0) at pixel scale.
					g.DrawImage(source, new Rectangle(0, 0, bounds.Width, bounds.Height), bounds, GraphicsUnit.Pixel );
				}
			}
			catch
			{
				if(newImage != null)
				{
					newImage.Dispose();
				}

				newImage = null;
			}

			return newImage;
		}


		#endregion Clone

		#region MakeTransparent
		/// <summary>
		/// Draws the image into a new 32bpp ARGB bitmap with every alpha multiplied by opacity /
		/// 255, e.g. opacity 128 scales alpha by about 0.502; the source is left untouched.
		/// </summary>
		public static Bitmap MakeTransparent(Image bmp, int opacity)
		{
			Bitmap transImg = new Bitmap(bmp.Width, bmp.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

			ColorMatrix matrix = new ColorMatrix(_identityMatrix);

			using(ImageAttributes attributes = new ImageAttributes())
			{
				// Element [3,3] of a ColorMatrix multiplies the alpha channel, so this is the only
				// change from identity.
				matrix[3, 3] = opacity / 255f; //set the opacity
				attributes.ClearColorMatrix();

				attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				using(Graphics g = Graphics.FromImage(transImg))
				{ 
					g.DrawImage(bmp, new Rectangle(0, 0, transImg.Width, transImg.Height), 0, 0, transImg.Width, transImg.Height, GraphicsUnit.Pixel, attributes);
				}
			}

			return transImg;
		}
		#endregion MakeTransparent

		#region FillImageColor
		/// <summary>
		/// Replaces the RGB of every pixel with color while keeping a masked copy of the pixel's
		/// alpha. With nonDestructive the result goes into a new bitmap that is returned; otherwise
		/// the source is changed in place, retImage stays null and null is returned.
		/// </summary>
		public unsafe static Bitmap FillImageColor(Bitmap image, Color color, bool nonDestructive)
		{
			BitmapData imageData = null;
			BitmapData outData = null;
			Bitmap retImage = null;

			try
			{
				if (nonDestructive)
				{
					retImage = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);

					imageData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
					outData = retImage.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
				}
				else
				{
					imageData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
					// In place mode reads and writes the same locked buffer, so each pixel is read
					// before it is overwritten.
					outData = imageData;
				}

				int*		pixel = (int*)imageData.Scan0.ToPointer();
				int*		outPixel = (int*)outData.Scan0.ToPointer();
				// Stride in bytes divided by 4 gives the row length in 32-bit pixels; offset is
				// the padding, in pixels, skipped at the end of each row.
				int			stride = imageData.Stride >> 2;
				int			offset = stride - image.Width;
				int			colorint = color.R << 16 | color.G << 8 | color.B;
				// Alpha mask built from the colour's alpha; the source alpha is ANDed with it, so
				// with A = 255 the source alpha is kept as is, while with A = 0x80 a pixel of
				// alpha 0xFF becomes 0x80 and one of alpha 0x7F becomes 0.
				int			alphabit = (color.A == 255 ? -16777216 : color.A << 24);	// -16777216 == 0xff000000

				int height = image.Height;
				int width = image.Width;
				
				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++)
					{
						// leave alone transparent pixels
						*outPixel = (*pixel & alphabit) | colorint;

						pixel += 1;
						outPixel += 1;
					}

					pixel += offset;
					outPixel += offset;
				}	
			}
			catch(Exception)
			{
				// Only the output bitmap created here is unlocked and disposed; the source is
				// unlocked by the finally block, and the exception is rethrown.
				if (retImage != null)
				{
					if (outData != null)
					{
						retImage.UnlockBits(outData);
						outData = null;
					}

					if (nonDestructive)
					{
						retImage.Dispose();
					}
				}

				throw;
			}
			finally
			{
				if(imageData != null)
				{
					image.UnlockBits(imageData);
				}

				if(outData != null && retImage != null)
				{
					retImage.UnlockBits(outData);
				}
			}	

			return retImage;
		}
		#endregion FillImageColor

		#region Convolution
		/// <summary>
		/// Applies a weighted kernel to every pixel of a 32bpp copy of the image, renormalising at
		/// the edges and over fully transparent neighbours. When the matrix reports itself
		/// isotropic, a second pass runs the same weights over the first pass's output along the
		/// other axis, so a one-dimensional kernel blurs in both directions. Returns a new bitmap
		/// the caller owns.
		/// </summary>
		public unsafe static Bitmap Convolution(Bitmap image, ConvolutionMatrix matrix)
		{ // for full trust grids which will throw a verification exception
			try
			{
				// Touching the table inside a try lets a VerificationException be caught here, in
				// which case an unfiltered clone is returned.
				byte b = ClipTable[255];
			}
			catch(System.Security.VerificationException)
			{
				return image.Clone() as Bitmap;
			}

			Bitmap retImage = null;
			Bitmap modifiedImage = null;
			BitmapData imageData = null;
			BitmapData retData = null;
			
			try
			{
				retImage = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);

				imageData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				retData = retImage.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

				int		midx = matrix.DimX;
				int		midy = matrix.DimY;
				// Half sizes centre the kernel: for a 5-wide kernel halfx is 2, so columns
				// x-2..x+2 are sampled.
				int		halfx = midx >> 1;
				int		halfy = midy >> 1;
				int		halfxOffset = halfy;
				int		halfyOffset = halfx;

				int		x = 0, y = 0;
				int		ix = 0;
				int		height = image.Height, width = image.Width;

				// Padding bytes at the end of each scan line; rowoffset is the same padding in
				// 32-bit units for the int pointer p.
				int		rowwidth = imageData.Stride - (image.Width << 2);
				int		rowoffset = rowwidth >> 2;
				
				// Byte offsets from the current pixel to every kernel cell, computed once for this
				// stride so the inner loop needs no multiplication.
				int[,]	pixelOffsets = PreCalculatePixelOffsets(matrix, imageData.Stride);
				int[,]	pixelOffsetsComplement = null;

				int		divisor = matrix.Factor;
				int		bias = matrix.Offset;

				if (matrix.IsIsotropic)
				{
					pixelOffsetsComplement = PreCalculatePixelOffsetsComplement(matrix, imageData.Stride);
				}

				// Copies the kernel into jagged arrays indexed [row][column] so the inner loop
				// reads one row array at a time.
				int[][] aMatrix = new int[midy][];
				for(int i = 0; i < midy; i++)
				{
					int[] matrixRow = new int[midx];
					for(int j = 0; j < midx; j++)
						matrixRow[j] =  matrix.Matrix[j, i];
					aMatrix[i] = matrixRow;
				}

				int[][] aOff = new int[midy][];
				for(int i = 0; i < midy; i++)
				{
					int[] matrixRow = new int[midx];
					for(int j = 0; j < midx; j++)
						matrixRow[j] =  pixelOffsets[j, i];
					aOff[i] = matrixRow;
				}

				// Pinning entry 255 gives ptrClip, a pointer that can be indexed by negative or
				// over-range totals; see ClipTable.
				fixed (byte* ptrClip = &ClipTable[255])
				{
					byte		*pixel = (byte*)imageData.Scan0.ToPointer();
					byte		*workPtr = (byte*)retData.Scan0.ToPointer();
					// p tracks the same pixel as pixel but as a 32-bit value, so a neighbour's
					// whole ARGB word can be compared to zero.
					int			*p = (int*)pixel;

					for (y = 0; y < height; y++)
					{
						ix = y - halfy;
						for (x = 0; x < width; x++)
						{
							int		tot0 = 0, tot1 = 0, tot2 = 0, tot3 = 0;
							// div0 divides the three colour sums and div1 the alpha sum; they
							// start at the matrix factor and lose the weight of each cell that is
							// skipped.
							int		div0 = divisor, div1 = divisor;
							
							// do the bit matrix thingy
							for (int cy = 0; cy < midy; cy++)
							{
								int[] weights = aMatrix[cy];

								int ax = ix + cy;

								// A kernel row that falls above or below the image contributes
								// nothing, so its weights are removed from both divisors and the
								// remaining cells are renormalised.
								if (ax < 0 || ax >= height)
								{
									for (int cx = 0; cx < midx; cx++)
									{
										int weight = weights[cx];

										div0 -= weight;
										div1 -= weight;
									}
									
									continue;
								}

								int[] offsets = aOff[cy];
								int nx = x - halfx;

								for (int cx = 0; cx < midx; cx++)
								{
									int offset = offsets[cx];
									int weight = weights[cx];
									int nxx = nx + cx;

									// Columns outside the image are removed from both divisors,
									// the same edge renormalisation done for rows.
									if (nxx < 0 || nxx >= width)
									{
										div0 -= weight;
										div1 -= weight;
									}
									else if (*((int*)(p + (offset >> 2))) == 0) // transparent pixel 
									{ // if the pixel is transparent we'll ignore it in the divisor
										// A pixel whose whole ARGB value is 0 is left out of the
										// colour divisor only; its weight stays in div1, so
										// transparent neighbours lower the alpha result without
										// darkening the colour.
										div0 -= weight;
									}
									else
									{
										// Format32bppArgb is stored B, G, R, A in memory, so tot2
										// collects blue, tot1 green, tot0 red and tot3 alpha;
										// offset++ walks the four bytes.
										tot2 += pixel[offset++] * weight;
										tot1 += pixel[offset++] * weight;
										tot0 += pixel[offset++] * weight;
										tot3 += pixel[offset++] * weight;
									}
								}
							}

							// factor and bias
							if(div0 < 1)
								div0 = 1;

							// Divisors are kept at least 1 so a kernel whose cells were all
							// skipped cannot divide by zero.
							if(div1 < 1)
								div1 = 1;

							// After the division the bias is added and the sum may still be
							// outside 0..255; the clip table below limits it.
							tot0 = (tot0 / div0) + bias;
							tot1 = (tot1 / div0) + bias;
							tot2 = (tot2 / div0) + bias;
							tot3 = (tot3 / div1) + bias;

							// set the pixel
							*(workPtr + 0) = *(ptrClip + tot2);
							*(workPtr + 1) = *(ptrClip + tot1);
							*(workPtr + 2) = *(ptrClip + tot0);
							*(workPtr + 3) = *(ptrClip + tot3);

							pixel += 4;
							workPtr += 4;

							p++;
						}

						p += rowoffset;
						pixel += rowwidth;
						workPtr += rowwidth;
					}

					// Second pass: the original image is released, the first pass output becomes
					// the input and a fresh bitmap receives the result.
					if(matrix.IsIsotropic)
					{
						// unlock the main data, as it was locked under read only (we're making another pair, no need to have this pair locked then forced to relock it)
						image.UnlockBits(imageData);
						imageData = null;

						// Kept so the finally block can unlock and dispose the intermediate
						// bitmap, which is locked through imageData from here on.
						modifiedImage = retImage;

						retImage = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);

						// unpair the work data, pair the output data
						imageData = retData;
						retData = retImage.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

						// swap the writePointer
						pixel = (byte*)imageData.Scan0.ToPointer();
						workPtr = (byte*)retData.Scan0.ToPointer();
						p = (int*)pixel;

						// Complement offsets map the kernel's x index to rows instead of columns,
						// so the same weights now run along the other axis of the image.
						aOff = new int[midy][];
						for(int i = 0; i < midy; i++)
						{
							int[] matrixRow = new int[midx];
							for(int j = 0; j < midx; j++)
								matrixRow[j] =  pixelOffsetsComplement[i, j];
							aOff[i] = matrixRow;
						}

						aMatrix = new int[midx][];
						for(int i = 0; i < midy; i++)
						{
							int[] matrixRow = new int[midx];
							for(int j = 0; j < midx; j++)
								matrixRow[j] =  matrix.Matrix[j, i];
							aMatrix[i] = matrixRow;
						}

						for (y = 0; y < height; y++)
						{
							int iy = y - halfyOffset;
							for (x = 0; x < width; x++)
							{
								int		tot0 = 0, tot1 = 0, tot2 = 0, tot3 = 0;
								int		div0 = divisor, div1 = divisor;

								// do the bit matrix thingy
								ix = x - halfxOffset;
								for (int cx = 0; cx < midy; cx++)
								{
									int[] weights = aMatrix[cx];

									int ax = ix + cx;

									// In this pass the outer kernel index steps across columns, so
									// the edge test uses width, and the inner index steps over
									// rows and is tested against height.
									if (ax < 0 || ax >= width)
									{
										for (int cy = 0; cy < midx; cy++)
										{
											int weight = weights[cy];

											div0 -= weight;
											div1 -= weight;
										}

										continue;
									}

									int[] offsets = aOff[cx];

									for (int cy = 0; cy < midx; cy++)
									{
										int offset = offsets[cy];
										int weight = weights[cy];
										int nxx = iy + cy;

										if (nxx < 0 || nxx >= height)
										{
											div0 -= weight;
											div1 -= weight;
										}
										else if (*((int*)(p + (offset >> 2))) == 0) // transparent pixel 
										{ // if the pixel is transparent we'll ignore it in the divisor
											div0 -= weight;
										}
										else
										{
											tot2 += pixel[offset++] * weight;
											tot1 += pixel[offset++] * weight;
											tot0 += pixel[offset++] * weight;
											tot3 += pixel[offset++] * weight;
										}
									}
								}

								// factor and bias
								if(div0 < 1)
									div0 = 1;

								if(div1 < 1)
									div1 = 1;

								tot0 = (tot0 / div0) + bias;
								tot1 = (tot1 / div0) + bias;
								tot2 = (tot2 / div0) + bias;
								tot3 = (tot3 / div1) + bias;

								// set the pixel
								*(workPtr + 0) = *(ptrClip + tot2);
								*(workPtr + 1) = *(ptrClip + tot1);
								*(workPtr + 2) = *(ptrClip + tot0);
								*(workPtr + 3) = *(ptrClip + tot3);

								pixel += 4;
								workPtr += 4;

								p++;
							}
							
							p += rowoffset;
							pixel += rowwidth;
							workPtr += rowwidth;
						}
					}
				}
			}
			catch(Exception)
			{
				// On failure the result bitmap is unlocked and disposed before rethrowing; the
				// finally block still releases the input data.
				if (retImage != null)
				{
					if (retData != null)
					{
						retImage.UnlockBits(retData);
						retData = null;
					}

					retImage.Dispose();
				}

				throw;
			}
			finally
			{
				if(imageData != null)
				{// image may have been unlocked, but that's ok since this just does a check against it
					// imageData belongs to the source image after the first pass only; after a
					// second pass it belongs to modifiedImage, which is unlocked and then disposed
					// here.
					if(modifiedImage == null)
					{
						image.UnlockBits(imageData);
					}
					else
					{
						modifiedImage.UnlockBits(imageData);
						modifiedImage.Dispose();
					}
				}

				if(retData != null)
				{
					retImage.UnlockBits(retData);
				}
			}
			
			return retImage;
		}

		#region Convolution Helper Functions
		/// <summary>
		/// Adds offset to src and limits the result to 0..255 through an unsigned comparison.
		/// </summary>
		private static byte Clamp(int src, int offset)
		{
			unchecked
			{
				uint val = (uint)(src + offset);
				if(val < 0)
					return (byte)0;
				else if(val > 255)
					return (byte)255;
				else
					return (byte)val;
			}
		}

		/// <summary>
		/// Builds byte offsets as (row - halfHeight) * scanline + (column - halfWidth) * 4; for a
		/// 3x3 kernel and a 400-byte stride, cell [0,0] is -404 and the centre is 0.
		/// </summary>
		private static int[,] PreCalculatePixelOffsets(ConvolutionMatrix matrix, int scanline)
		{
			int		matrixWidth = matrix.DimX;
			int		matrixHeight = matrix.DimY;

			int[,]	retOffsets = new int[matrixWidth, matrixHeight];

			int		halfWidth = matrixWidth >> 1;
			int		halfHeight = matrixHeight >> 1;	

			for (int x = 0; x < matrixWidth; x++)
			{
				for (int y = 0; y < matrixHeight; y++)
				{
					retOffsets[x, y] = (y - halfHeight) * scanline + ((x - halfWidth) << 2);
				}
			}

			return retOffsets;
		}

		/// <summary>
		/// Same as PreCalculatePixelOffsets with the axes swapped: the array is indexed [DimY,
		/// DimX], and its second index, which runs over DimX, is multiplied by the scan line, so
		/// the matrix's x direction steps through rows.
		/// </summary>
		private static int[,] PreCalculatePixelOffsetsComplement(ConvolutionMatrix matrix, int scanline)
		{
			int		matrixHeight = matrix.DimY;
			int		matrixWidth = matrix.DimX;

			int[,]	retOffsets = new int[matrixHeight, matrixWidth];

			int		halfWidth = matrixHeight >> 1;
			int		halfHeight = matrixWidth >> 1;	

			for (int x = 0; x < matrixHeight; x++)
			{
				for (int y = 0; y < matrixWidth; y++)
				{
					retOffsets[x, y] = (y - halfHeight) * scanline + ((x - halfWidth) << 2);
				}
			}

			return retOffsets;
		}
		#endregion Convolution Helper Functions
		#endregion Convolution

		#region Gaussian Matrix Convoluction
		/// <summary>
		/// Returns a one-column integer Gaussian kernel for sigma amount, with the sum of its
		/// weights as the factor. Results are cached per amount; the first lookup is unlocked, and
		/// a second lookup under the type lock keeps two threads from both building the same entry.
		/// </summary>
		public static ConvolutionMatrix CreateGaussianMatrix(float amount)
		{
			// first check to see if one already exists for us to use
			object cached = _gaussianMatrices[amount];
			if(cached != null)
			{
				return (ConvolutionMatrix)cached;
			}

			Monitor.Enter(typeof(ImageEffects));
			try
			{ // scope
				cached = _gaussianMatrices[amount];
				if(cached == null)
				{
					int sum = 0;
					// Size is the ceiling of amount forced odd, so 4 or 4.2 give 5 and 5 stays 5,
					// leaving a single centre cell.
					int size = (int)Math.Ceiling(amount); // turn our sigma (amount) into a decent matrix size
					if((size & 1) == 0) // make sure we're using an odd sized matrix
					{
						 size += 1;
					}

					int[,] filter = new int[size, 1];
					double tmp = 2f * amount;
					// Weights are scaled by 10000 / (2 * amount * pi) so integer rounding keeps
					// precision; for amount 4 this is about 397.9.
					double z = 1.0 / (tmp * Math.PI) * 10000;
					int halfsize = size >> 1;
	
					// build out our gaussian matrix
					for(int i = 1; i <= halfsize; i++)
					{
						// Each weight is z * e^(-i^2 / (2 * amount)), mirrored on both sides of
						// the centre; for amount 4 the kernel is 241, 351, 398, 351, 241 with sum
						// 1582.
						int temp = (int)Math.Round(z * Math.Pow(Math.E, -i * i / tmp));

						filter[i + halfsize, 0] = temp;
						filter[halfsize - i, 0] = temp;

						sum += temp;
						sum += temp;
					}
	
					// calculate sum of the filter matrix
					int temp2 = (int)Math.Round(z * Math.Pow(Math.E, 0));
					filter[halfsize, 0] = temp2;
					sum += temp2;

					// Keeps the factor at least 1 so Convolution never starts from a zero divisor.
					if(sum == 0)
					{ // avoid Divide By Zero
						sum = 1;
					}

					// strip off low values
					for(int i = 0; i < size; i++)
					{
						// Finds the first nonzero weight and trims that many cells from both ends,
						// since the kernel is symmetric; the sum is unchanged because the trimmed
						// cells are 0.
						if(filter[i, 0] != 0)
						{
							if(i > 0)
							{ // something we can work with
								int[,] newFilter = new int[size - i - i, 1]; // make our new filter with the proper size

								for(int j = 0; j < size - i - i; j++)
								{
									newFilter[j, 0] = filter[j + i, 0];
								}

								filter = newFilter;
							}

							break;
						}
					}

					cached = new ConvolutionMatrix(filter, sum, 0, true);
					_gaussianMatrices[amount] = cached;
				}
			} // scope
			finally
			{
				Monitor.Exit(typeof(ImageEffects));
			}

			return (ConvolutionMatrix)cached;
		}
		#endregion CreateGaussianMatrix


		#region DrawStringWithShadow
		/// <summary>
		/// Draws text and, when shadow is visible, first draws a blurred copy of it in the shadow
		/// colour and opacity, offset by the shadow offsets. The text itself is always drawn last
		/// with the given brush, layout and format.
		/// </summary>
		public static void DrawStringWithShadow(Graphics g, string text, Font font, Brush brush, RectangleF layoutRect, DropShadow shadow, StringFormat format)
		{
			if(shadow != null && shadow.Visible)
			{
				SizeF sz = g.MeasureString(text, font, new SizeF(layoutRect.Width, layoutRect.Height), format);

				// Padding around the text in the shadow bitmap, forced odd: size 4 or 5 gives 3,
				// size 6 gives 3.
				int spread = shadow.Size / 2;

				if((spread & 1) == 0)
				{
					spread += 1;
				}

				int spread2 = spread * 2;

				// Bitmap is the measured text plus padding on every side, with 20 extra pixels of
				// height.
				using(Bitmap bmp = new Bitmap((int)Math.Ceiling(sz.Width + spread2), (int)Math.Ceiling(sz.Height + spread2 + 20), PixelFormat.Format32bppArgb))
				{
					bmp.MakeTransparent(Color.White);
					
					using(Graphics gfx = Graphics.FromImage(bmp))
					{
						using(Brush shadowBrush = new SolidBrush(shadow.Color))
						{
							gfx.TextRenderingHint = g.TextRenderingHint;
							gfx.SmoothingMode = g.SmoothingMode;
							gfx.CompositingMode = g.CompositingMode;
							gfx.CompositingQuality = g.CompositingQuality;

							// Text is drawn at (spread, spread) so the blur has room on the left
							// and top; the final draw subtracts spread again to line it up.
							gfx.DrawString(text, font, shadowBrush, new RectangleF(spread, spread, sz.Width, sz.Height + spread), format);
						}
					}

					int xpos = 0;
					int ypos = 0;
					
					using(Bitmap blurredMask = Convolution(bmp, ImageEffects.CreateGaussianMatrix(shadow.Size)))
					{
						// Works out where DrawString will place the measured text inside
						// layoutRect, from LineAlignment for y and Alignment for x, so the shadow
						// sits under the real text.
						switch(format.LineAlignment)
						{
							case StringAlignment.Center:
								switch(format.Alignment)
								{
									case StringAlignment.Center:
										xpos = (int)(layoutRect.X + (layoutRect.Width - sz.Width) / 2);
										ypos = (int)(layoutRect.Y + (layoutRect.Height - sz.Height) / 2);
										break;
									case StringAlignment.Far:
										xpos = (int)(layoutRect.X + (layoutRect.Width - sz.Width));
										ypos = (int)(layoutRect.Y + (layoutRect.Height - sz.Height) / 2);
										break;
									case StringAlignment.Near:
										xpos = (int)layoutRect.X;
										ypos = (int)(layoutRect.Y + (layoutRect.Height - sz.Height) / 2);
										break;
								}
								break;
							case StringAlignment.Far:
								switch(format.Alignment)
								{
									case StringAlignment.Center:
										xpos = (int)(layoutRect.X + (layoutRect.Width - sz.Width) / 2);
										ypos = (int)(layoutRect.Y + (layoutRect.Height - sz.Height));
										break;
									case StringAlignment.Far:
										xpos = (int)(layoutRect.X + (layoutRect.Width - sz.Width));
										ypos = (int)(layoutRect.Y + (layoutRect.Height - sz.Height));
										break;
									case StringAlignment.Near:
										xpos = (int)layoutRect.X;
										ypos = (int)(layoutRect.Y + (layoutRect.Height - sz.Height));
										break;
								}
								break;
							case StringAlignment.Near:
								switch(format.Alignment)
								{
									case StringAlignment.Center:
										xpos = (int)(layoutRect.X + (layoutRect.Width - sz.Width) / 2);
										ypos = (int)layoutRect.Y;
										break;
									case StringAlignment.Far:
										xpos = (int)(layoutRect.X + (layoutRect.Width - sz.Width));
										ypos = (int)layoutRect.Y;
										break;
									case StringAlignment.Near:
										xpos = (int)layoutRect.X;
										ypos = (int)layoutRect.Y;
										break;
								}
								break;
						}
	
						ColorMatrix matrix = new ColorMatrix(_identityMatrix);
						
						using(ImageAttributes attributes = new ImageAttributes())
						{
							// Scales the blurred mask's alpha by Opacity / 255, e.g. 255 keeps it
							// and 0 hides it.
							matrix[3, 3] = shadow.Opacity / 255f; //set the opacity  0 - 0, 1 - 255

							attributes.ClearColorMatrix();

							attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                        
							g.DrawImage(blurredMask, 
								new Rectangle(xpos + shadow.OffsetX - spread, ypos + shadow.OffsetY - spread, blurredMask.Width, blurredMask.Height), 
								0, 0, blurredMask.Width, blurredMask.Height, 
								GraphicsUnit.Pixel,
								attributes);
						}
					}
				}
			}

			g.DrawString(text, font, brush, layoutRect, format);
		}
		#endregion DrawStringWithShadow

		#region AdjustFormatToAlignment
		/// <summary>
		/// Returns a copy of format whose vertical and horizontal alignment follow the row and
		/// column of alignment, e.g. BottomRight gives LineAlignment Far and Alignment Far;
		/// wrapping is allowed and FitBlackBox is cleared. The input format is not changed.
		/// </summary>
		public static StringFormat AdjustFormatToAlignment(StringFormat format, ContentAlignment alignment)
		{
			StringFormat newFormat = new StringFormat(format);

			if(alignment == ContentAlignment.TopCenter || alignment == ContentAlignment.TopLeft || alignment == ContentAlignment.TopRight)
			{
				newFormat.LineAlignment = StringAlignment.Near;
			}

			if(alignment == ContentAlignment.MiddleCenter || alignment == ContentAlignment.MiddleLeft || alignment == ContentAlignment.MiddleRight)
			{
				newFormat.LineAlignment = StringAlignment.Center;
			}

			if(alignment == ContentAlignment.BottomCenter || alignment == ContentAlignment.BottomLeft || alignment == ContentAlignment.BottomRight)
			{
				newFormat.LineAlignment = StringAlignment.Far;
			}

			if(alignment == ContentAlignment.TopCenter || alignment == ContentAlignment.MiddleCenter || alignment == ContentAlignment.BottomCenter)
			{
				newFormat.Alignment = StringAlignment.Center;
			}

			if(alignment == ContentAlignment.TopLeft || alignment == ContentAlignment.MiddleLeft || alignment == ContentAlignment.BottomLeft)
			{
				newFormat.Alignment = StringAlignment.Near;
			}

			if(alignment == ContentAlignment.TopRight || alignment == ContentAlignment.MiddleRight || alignment == ContentAlignment.BottomRight)
			{
				newFormat.Alignment = StringAlignment.Far;
			}

			newFormat.FormatFlags &= (~(StringFormatFlags.NoWrap | StringFormatFlags.FitBlackBox));

			return newFormat;
		}
		#endregion AdjustFormatToAlignment

		#region CreateAjustedColor
		/// <summary>
		/// Adds brightness to each of R, G and B and limits each channel to 0..255, keeping alpha;
		/// e.g. R 250 with brightness 10 becomes 255.
		/// </summary>
		public static Color CreateAdjustedColor(Color baseColor, int brightness)
		{
			int red = baseColor.R + ((brightness * 1000) / 1000);
			int green = baseColor.G + ((brightness * 1000) / 1000);
			int blue = baseColor.B + ((brightness * 1000) / 1000);

			return Color.FromArgb(baseColor.A, 
				red > 255 ? 255 : (red < 0 ? 0 : red),
				green > 255 ? 255 : (green < 0 ? 0 : green),
				blue > 255 ? 255 : (blue < 0 ? 0 : blue));
		}

		/// <summary>
		/// Colour dodge on each channel with alpha kept; see BoostDodge for the formula.
		/// </summary>
		public static Color CreateDodgeColor(Color baseColor, int amount)
		{
			int iR = baseColor.R;
			int iG = baseColor.G;
			int iB = baseColor.B;

			int rResult = BoostDodge(iR, amount);
			int gResult = BoostDodge(iG, amount);
			int bResult = BoostDodge(iB, amount);

			return Color.FromArgb(baseColor.A, rResult, gResult, bResult);
		}

		/// <summary>
		/// Returns original * 255 / (255 - amount), capped at 255; e.g. 100 with amount 55 gives
		/// 25500 / 200 = 127.
		/// </summary>
		private static byte BoostDodge(int original, int amount)		
		{			
			int iR = (original * 255) / (255 - amount);

			if(iR > 255)
			{
				return 255;
			}
			else
			{
				return (byte)iR;
			}

		}

		public static Color CreateBurnColor(Color baseColor, int amount)
		{
			int iR = baseColor.R;
			int iG = baseColor.G;
			int iB = baseColor.B;

			// BoostBurn receives 255 - amount as its divisor.
			amount = (255 - amount);

			int rResult = BoostBurn(iR, amount);
			int gResult = BoostBurn(iG, amount);
			int bResult = BoostBurn(iB, amount);

			return Color.FromArgb(baseColor.A, rResult, gResult, bResult);
		}

		private static byte BoostBurn(int original, int amount)		
		{			
			// Returns 255 - 255 * (255 - original) / amount, floored at 0; with a caller amount of
			// 55 the divisor is 200, so 200 gives 255 - 14025 / 200 = 255 - 70 = 185.
			int iR = 255 - (255 * (255 - original)) / amount;

			if(iR < 0)
			{
				return 0;
			}
			else
			{
				return (byte)iR;
			}
		}
		#endregion CreateAjustedColor

		#region PaintText
		/// <summary>
		/// Paints optional image and text inside bounds after moving it by the offsets, placing the
		/// image beside or above the text by textAlign, with optional blurred shadows for both.
		/// Text drawing is handed to DrawStringWithShadow with a format built here and disposed
		/// afterwards.
		/// </summary>
		public static void PaintText(Graphics g, string text, Color color, Font font, ContentAlignment textAlign, int offsetx, int offsety, Image image, bool imageAboveText, DropShadow shadow, Rectangle bounds)
		{
			if(font == null)
			{
				throw new System.ArgumentNullException("font", "Must provide font");
			}

			if(bounds == Rectangle.Empty)
			{
				throw new System.ArgumentNullException("bounds", "Must provide bounds");
			}

			// Typographic format without clipping or trimming, wrapping allowed, and hotkey
			// prefixes shown, so an ampersand underlines the next character.
			StringFormat fmt = new StringFormat(StringFormat.GenericTypographic);
			fmt.FormatFlags |= StringFormatFlags.NoClip;
			fmt.FormatFlags &= (~(StringFormatFlags.NoWrap | StringFormatFlags.LineLimit));
			fmt.Trimming = StringTrimming.None;
			fmt.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;

			switch(textAlign)
			{
				case ContentAlignment.TopLeft:
					break;
				case ContentAlignment.TopCenter:
					fmt.Alignment = StringAlignment.Center;
					break;
				case ContentAlignment.TopRight:
					fmt.Alignment = StringAlignment.Far;
					break;
				case ContentAlignment.MiddleLeft:
					fmt.LineAlignment = StringAlignment.Center;
					break;
				case ContentAlignment.MiddleCenter:
					fmt.LineAlignment = StringAlignment.Center;
					fmt.Alignment = StringAlignment.Center;
					break;
				case ContentAlignment.MiddleRight:
					fmt.LineAlignment = StringAlignment.Center;
					fmt.Alignment = StringAlignment.Far;
					break;
				case ContentAlignment.BottomLeft:
					fmt.LineAlignment = StringAlignment.Far;
					break;
				case ContentAlignment.BottomCenter:
					fmt.LineAlignment = StringAlignment.Far;
					fmt.Alignment = StringAlignment.Center;
					break;
				case ContentAlignment.BottomRight:
					fmt.LineAlignment = StringAlignment.Far;
					fmt.Alignment = StringAlignment.Far;
					break;
			}


			bounds.Offset(offsetx, offsety);

			if(image != null)
			{
				SizeF sz;

				if(text == null || text.Length == 0)
				{
					sz = SizeF.Empty;
				}
				else
				{
					sz = g.MeasureString(text, font, bounds.Size, fmt);
				}

				// Measured text size rounded up to whole pixels; both are zero when there is no
				// text, so the image is placed against the bounds alone.
				Size szc = new Size((int)Math.Ceiling(sz.Width), (int)Math.Ceiling(sz.Height));

				
				int imageOffsetX = 0;
				int imageOffsetY = 0;
				int imagepad;

				if(!imageAboveText)
				{
					// A 2-pixel gap between image and text applies only when there is text to
					// separate.
					imagepad = szc.Width > 0 ? 2 : 0;

					switch(textAlign)
					{
						case ContentAlignment.TopLeft:
							imageOffsetX = 0;
							imageOffsetY = (szc.Height - image.Height) / 2;
							break;
						case ContentAlignment.TopCenter:
							imageOffsetX = ((bounds.Width - szc.Width - image.Width) / 2) - imagepad;
							imageOffsetY = (szc.Height - image.Height) / 2;
							break;
						case ContentAlignment.TopRight:
							imageOffsetX = bounds.Width - szc.Width - image.Width - (imagepad * 2);
							imageOffsetY = (szc.Height - image.Height) / 2;
							break;

						case ContentAlignment.MiddleLeft:
							imageOffsetX = 0;
							imageOffsetY = (bounds.Height - image.Height) / 2;
							break;
						case ContentAlignment.MiddleCenter:
							imageOffsetX = ((bounds.Width - szc.Width - image.Width) / 2) - imagepad;
							imageOffsetY = (bounds.Height - image.Height) / 2;
							break;
						case ContentAlignment.MiddleRight:
							imageOffsetX = (bounds.Width - szc.Width - image.Width) - 4;
							imageOffsetY = (bounds.Height - image.Height) / 2;
							break;

						case ContentAlignment.BottomLeft:
							imageOffsetX = 0;
							imageOffsetY = bounds.Height - szc.Height - ((image.Height - szc.Height) / 2);
							break;

						case ContentAlignment.BottomCenter:
							imageOffsetX = ((bounds.Width - szc.Width - image.Width) / 2) - imagepad;
							imageOffsetY = bounds.Height - szc.Height + ((szc.Height - image.Height) / 2);
							break;

						case ContentAlignment.BottomRight:
							imageOffsetX = bounds.Width - szc.Width - image.Width - (imagepad * 2);
							imageOffsetY = bounds.Height - szc.Height + ((szc.Height - image.Height) / 2);
							break;
					}
				}
				else
				{
					switch(textAlign)
					{
						case ContentAlignment.TopLeft:
							imageOffsetX = ((szc.Width - image.Width) / 2);
							imageOffsetY = 0;
							break;
						case ContentAlignment.TopCenter:
							imageOffsetX = ((bounds.Width - image.Width) / 2);
							imageOffsetY = 0;
							break;
						case ContentAlignment.TopRight:
							imageOffsetX = (bounds.Width - szc.Width) + ((szc.Width - image.Width) / 2);
							imageOffsetY = 0;
							break;

						case ContentAlignment.MiddleLeft:
							imageOffsetX = ((szc.Width - image.Width) / 2);
							imageOffsetY = (bounds.Height - image.Height - szc.Height) / 2;
							break;
						case ContentAlignment.MiddleCenter:
							imageOffsetX = ((bounds.Width - image.Width) / 2);
							imageOffsetY = (bounds.Height - image.Height - szc.Height) / 2;
							break;
						case ContentAlignment.MiddleRight:
							imageOffsetX = (bounds.Width - szc.Width) + ((szc.Width - image.Width) / 2);
							imageOffsetY = (bounds.Height - image.Height - szc.Height) / 2;
							break;

						case ContentAlignment.BottomLeft:
							imageOffsetX = ((szc.Width - image.Width) / 2);
							imageOffsetY = bounds.Height - szc.Height - image.Height;
							break;

						case ContentAlignment.BottomCenter:
							imageOffsetX = ((bounds.Width - image.Width) / 2);
							imageOffsetY = bounds.Height - szc.Height - image.Height;
							break;

						case ContentAlignment.BottomRight:
							imageOffsetX = (bounds.Width - szc.Width) + ((szc.Width - image.Width) / 2);
							imageOffsetY = bounds.Height - szc.Height - image.Height;
							break;
					}
				}

				if(shadow != null && shadow.Visible)
				{
					// Shadow bitmap is the image padded by shadow.Size on every side so the blur
					// can spread beyond the image edges.
					using(Bitmap img = new Bitmap(image.Width + (shadow.Size * 2), image.Height + (shadow.Size * 2), PixelFormat.Format32bppArgb))
					{
						using(Graphics imgg = Graphics.FromImage(img))
						{
							imgg.DrawImage(image, shadow.Size, shadow.Size);
						}

						// Recolours the padded copy in place to the shadow colour while keeping
						// its alpha shape; the return value is not needed in this mode.
						ImageEffects.FillImageColor(img, shadow.Color, false);
					
						using(Bitmap blurredMask = Convolution(img, ImageEffects.CreateGaussianMatrix(shadow.Size)))
						{
							ColorMatrix matrix = new ColorMatrix(_identityMatrix);

							using(ImageAttributes attributes = new ImageAttributes())
							{
								matrix[3, 3] = shadow.Opacity / 255f; //set the opacity  0 - 0, 1 - 255
						
								attributes.ClearColorMatrix();

								attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                        
								// Subtracting shadow.Size undoes the padding so the blurred shape
								// lines up with the image before the shadow offsets are added.
								g.DrawImage(blurredMask, 
									new Rectangle((bounds.X + imageOffsetX) - shadow.Size + shadow.OffsetX, (bounds.Y + imageOffsetY) - shadow.Size + shadow.OffsetY, blurredMask.Width, blurredMask.Height), 
									0, 0, blurredMask.Width, blurredMask.Height, 
									GraphicsUnit.Pixel,
									attributes);
							}
								
						}
					}
				}

				// The image is drawn after its shadow so it appears on top.
				g.DrawImage(image, bounds.X + imageOffsetX, bounds.Y + imageOffsetY);
			}

			// Moves the text bounds off the image: down by the image height, or half of it when
			// centred, when the image is above; right by the width plus 4, or half of it when
			// centred, and up 1 pixel when it is beside.
			if(image != null)
			{
				if(imageAboveText)
				{
					switch(fmt.LineAlignment)
					{
						case StringAlignment.Center:
							bounds.Offset(0, (image.Height / 2));
							break;
						case StringAlignment.Near:
							bounds.Offset(0, image.Height);
							break;
					}
				}
				else
				{
					switch(fmt.Alignment)
					{
						case StringAlignment.Center:
							bounds.Offset((image.Width / 2), -1);
							break;
						case StringAlignment.Near:
							bounds.Offset(image.Width + 4, -1);
							break;
					}
				}
			}

			// fmt was created here, so it is disposed once the text has been drawn.
			using(fmt)
			using(SolidBrush foreBrush = new SolidBrush(color))
			{
				ImageEffects.DrawStringWithShadow(g, text, font, foreBrush, bounds, shadow, fmt);
			}
		}
		#endregion PaintText

		#region HexStyle
		/// <summary>
		/// Known colours are returned by name, opaque ones as #RRGGBB and others as #RRGGBBAA with
		/// alpha last; FromRGBHex reads all three forms back.
		/// </summary>
		public static string ToRGBHex(Color color)
		{
			if(color.IsKnownColor)
			{
				return color.Name;
			}
			else
			{
				if(color.A == 255)
				{
					return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
				}
				else
				{
					return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.R, color.G, color.B, color.A);
				}
			}
		}

		/// <summary>
		/// Null gives Color.Empty; a string starting with # is read as RR, GG, BB and, when 9
		/// characters long, AA; anything else is looked up as a colour name.
		/// </summary>
		public static Color FromRGBHex(string hex)
		{
			if(hex == null)
			{
				return System.Drawing.Color.Empty;
			}
			else
			{
				if(hex.StartsWith("#"))
				{
					int r = Int32.Parse(hex.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
					int g = Int32.Parse(hex.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
					int b = Int32.Parse(hex.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);
					int a = 255;

					if(hex.Length == 9)
					{
						a = Int32.Parse(hex.Substring(7, 2), System.Globalization.NumberStyles.HexNumber);
					}

					return System.Drawing.Color.FromArgb(a, r, g, b);
				}
				else
				{
					return System.Drawing.Color.FromName(hex);
				}
			}
		}
		#endregion HexStyle
	}
	#endregion ImageEffects
}
