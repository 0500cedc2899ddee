using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Globalization;
using ElvaRo.RenderingEngine;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using Color = System.Windows.Media.Color;

namespace ElvaRo.WPF.ChartingMVVM
{
	#region Chart tools

		/// <summary>
		/// Chart tools provides versatile static methods.
		/// </summary>
		[Description("Chart tools provides versatile static methods.")]
		public class ChartTools
		{
			private const float PiOver2 = 1.5707964f;
			private const double PiOver2Double = 1.5707963267948966;

			#region Dll Import

			[DllImport("gdi32.dll")]
			static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);

			#endregion

			#region Methods
			internal static QuadsData BitmapToBitmapData(System.Drawing.Bitmap bitmap, BitmapAntialiasOptions antialiasOptions)
            {
                // The source is converted to 32bpp ARGB image data first. Antialiasing runs only
                // when options are given.
                QuadsData bmdFull = ConvertToQuadsDataDrawing(bitmap);
                BitmapAntialiasOptions antialiasOptionsInner = null;
                if (antialiasOptions != null)
                {
                    // The options are copied, so the caller's instance is never handed to the
                    // asynchronous antialias routine.
                    antialiasOptionsInner = new BitmapAntialiasOptions()
                    {
                        ActualPixelWeight = antialiasOptions.ActualPixelWeight,
                        BlurRadius = antialiasOptions.BlurRadius,
                        ResolutionDivider = antialiasOptions.ResolutionDivider
                    };
                }

                if (antialiasOptionsInner != null)
                {
                    bmdFull = RenderingEngineBase.BmdTaaAsync(bmdFull, antialiasOptionsInner);
                }
                return bmdFull;
            }

			/// <summary>
			/// Convert image to PixelFormat.Format32bppArgb.
			/// </summary>
			/// <param name="sourceImage">source image.</param>
			/// <returns>Resulting image.</returns>
			public static System.Drawing.Image ConvertImageToFormat32bppArgb(System.Drawing.Image sourceImage)
			{
                System.Drawing.Image bitmap = new
                    System.Drawing.Bitmap(sourceImage.Width, sourceImage.Height,
                    System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bitmap))
					gr.DrawImage(sourceImage, new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), 0, 0, sourceImage.Width, sourceImage.Height, System.Drawing.GraphicsUnit.Pixel);
				return bitmap;
			}

			/// <summary>
			/// Create System.Drawing.Image instance from resources. 
			/// </summary>
			/// <param name="resourceName">Resource name.</param>
			/// <param name="resourceAssembly">Resource assembly.</param>
			/// <returns>Image instance.</returns>
			public static System.Drawing.Image ImageFromResource(string resourceName, System.Reflection.Assembly resourceAssembly)
			{
				return ImageFromResourceFullName(resourceAssembly.GetName().Name + ".Resources." + resourceName, resourceAssembly);
			}

			/// <summary>
			/// Create image from Wpf resources.
			/// </summary>
			/// <param name="resourceName">Name of the resource.</param>
			/// <param name="resourceAssembly">Assembly.</param>
			/// <returns>Returns the requested image, or null if image is not found.</returns>
			public static BitmapFrame ImageFromResourceWpf(string resourceName, System.Reflection.Assembly resourceAssembly)
			{
				var fqn = resourceAssembly.GetName().Name + ".Resources." + resourceName;
				using (var assemblyStream = resourceAssembly.GetManifestResourceStream(fqn))
					if (assemblyStream != null)
						return BitmapFrame.Create(assemblyStream);

				return null;
			}

			/// <summary>
			/// Create System.Drawing.Image instance from resources by fully qualified name. 
			/// </summary>
			/// <param name="fullyQualifiedName">Fully qualified resource name.</param>
			/// <param name="resourceAssembly">Resource assembly.</param>
			/// <returns>Image instance.</returns>
			public static System.Drawing.Image ImageFromResourceFullName(string fullyQualifiedName, System.Reflection.Assembly resourceAssembly)
			{
				System.IO.Stream stream = resourceAssembly.GetManifestResourceStream(fullyQualifiedName);
				if (stream == null) return null;
				// GDI+ needs the stream to stay open for as long as the image exists, so the
				// stream is not disposed here.
				return System.Drawing.Image.FromStream(stream);
			}

			/// <summary>
			/// Capture windows forms control to Bitmap.
			/// </summary>
			/// <param name="control">Source control.</param>
			/// <returns>Resulting Bitmap.</returns>
			public static System.Drawing.Bitmap CaptureControlToBitmap(System.Windows.Forms.Control control)
			{
				System.Drawing.Bitmap bmp;
				using (System.Drawing.Graphics controlGraphics = control.CreateGraphics())
				{
					bmp = new System.Drawing.Bitmap(control.Width, control.Height, controlGraphics);
					using (System.Drawing.Graphics bitmapGraphcis = System.Drawing.Graphics.FromImage(bmp))
					{
						// Both device contexts are released before their Graphics objects are
						// disposed. A Graphics cannot be used while its HDC is held.
						IntPtr hdcControlGraphics = controlGraphics.GetHdc();
						IntPtr hdcBitmapGraphics = bitmapGraphcis.GetHdc();
						BitBlt(hdcBitmapGraphics, 0, 0, control.Width, control.Height, hdcControlGraphics, 0, 0, (int)System.Drawing.CopyPixelOperation.SourceCopy);
						controlGraphics.ReleaseHdc(hdcControlGraphics);
						bitmapGraphcis.ReleaseHdc(hdcBitmapGraphics);
					}
				}
				return bmp;
			}

            internal static QuadsData QuadsDataToBitmapDataDrawing(System.Drawing.Bitmap bitmap)
            {
                return new QuadsDataDrawing(bitmap, false);
            }

            internal static QuadsData QuadsDataToBitmapDataDrawing(System.Drawing.Image image)
            {
                return new QuadsDataDrawing(image, false);
            }

            internal static QuadsData[] QuadsDataToQuadsDataDrawing(System.Drawing.Bitmap[] quadsDataArray, bool freeze)
            {
                int index = 0;

                try
                {
                    // Any failure returns null instead of a partly filled array.
                    QuadsData[] quadsDataDrawingArray = new QuadsData[quadsDataArray.Length];
                    foreach (var item in quadsDataArray)
                    {
                        quadsDataDrawingArray[index++] = new QuadsDataDrawing(item, freeze);
                    }

                    return quadsDataDrawingArray;
                }
                catch (Exception)
                {

                }
                return null;
            }

			/// <summary>
			/// Write entry to standard log file.
			/// </summary>
			/// <param name="entry">Log string.</param>
			public static void WriteLog(string entry)
			{
				// A relative file name, so the log is written to the current working directory.
				string fileName = "Errorlog.txt";
				StreamWriter sw;
				if (File.Exists(fileName))
				{
					sw = File.AppendText(fileName);
				}
				else
				{
					sw = File.CreateText(fileName);
				}
				if(sw != null)
				{
				    sw.WriteLine(entry + ", " + System.DateTime.Now.ToLongTimeString() + "\r\n");
				    sw.Close();
				}
			}

			/// <summary>
			/// Write entry to given log file.
			/// </summary>
			/// <param name="entry">Log string.</param>
			/// <param name="fileName">Log file name.</param>
			public static void WriteLog(string entry, string fileName)
			{
				StreamWriter sw;
				if (System.IO.File.Exists(fileName))
				{
					sw = File.AppendText(fileName);
				}
				else
				{
					sw = File.CreateText(fileName);
				}
				if(sw != null)
				{
				    sw.WriteLine(entry + ", " + System.DateTime.Now.ToLongTimeString() + "\r\n");
				    sw.Close();
				}
			}

			/// <summary>
			/// Converts 2D array to 1D array.
			/// </summary>
			/// <typeparam name="T">Type.</typeparam>
			/// <param name="array">Two dimensional array.</param>
			/// <returns>One dimensional array with data.</returns>
			public static T[] Convert2DArrayTo1D<T>(T[,] array) where T : struct
			{
				// The first index varies fastest, so element [x, y] lands at y·xDim + x. Either
				// dimension being 0 returns null instead of an empty array.
				int xDim = array.GetLength(0);
				if (xDim == 0) return null;
				int yDim = array.GetLength(1);
				if (yDim == 0) return null;
				T[] resArray = new T[xDim * yDim];

				int index = 0;
				for (int y = 0; y < yDim; y++)
					for (int x = 0; x < xDim; x++)
						resArray[index++] = array[x, y];

				return resArray;
			}

			/// <summary>
			/// Converts the image to an antialiased image.
			/// </summary>
			/// <param name="bitmap">Source image.</param>
			/// <param name="settings">Antialias settings.</param>
			internal static System.Drawing.Bitmap ConvertImageToAntialiasedModeHighQuality(System.Drawing.Bitmap bitmap, ModesOfLargeGeometry settings)
            {
                BitmapAntialiasOptions itemAA = new BitmapAntialiasOptions();
                itemAA.ActualPixelWeight = settings.ActualPixelWeight;
                itemAA.BlurRadius = settings.BlurRadius;
                itemAA.ResolutionDivider = settings.ResolutionDivider;

                return AntiAliasBitmap(bitmap, itemAA);
			}

			/// <summary>
			/// Create anti-aliased bitmap (System.Drawing).
			/// </summary>
			/// <param name="bitmapIn">Original bitmap.</param>
			/// <param name="options">Antialias options.</param>
			/// <returns>Resulting bitmap, or null if some error occurred.</returns>
			public static unsafe System.Drawing.Bitmap AntiAliasBitmap(System.Drawing.Bitmap bitmapIn, BitmapAntialiasOptions options)
			{
				if (bitmapIn == null) return null;
				System.Drawing.Bitmap bitmap = bitmapIn;
				// Processing below assumes 4 bytes per pixel, so other formats are converted to a
				// new 32bpp ARGB copy first.
				if (bitmapIn.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
					bitmap = ConvertImageToFormat32bppArgb(bitmapIn) as System.Drawing.Bitmap;
				int weight = options.ActualPixelWeight;
				int resolutionDivider = options.ResolutionDivider;
				int blurRadius = options.BlurRadius;

				int sumAllBlur = 0;
				int rAll = 0;
				int gAll = 0;
				int bAll = 0;
				int alphaAll = 0;
				// A divider of 0 would divide by zero below. A negative divider would give a
				// negative output size. Both return null.
				if (resolutionDivider <= 0) return null;

				// Get image width and height.
				int width = bitmap.Width;
				int height = bitmap.Height;
				if (width == 0 || height == 0) return null;
				// A non-positive centre weight could make the weight sum 0 or negative, so null is
				// returned instead.
				if (weight <= 0) return null;

				int i = 0;
				int j = 0;
				int n = 0;
				int k = 0;
				int w;
				int outColumn;
				int outRow;
				// The output has one pixel for every resolutionDivider pixels in each direction.
				// With 100×60 input and divider 4, the output is 25×15. Integer division drops any
				// remainder rows and columns.
				int pixelsY = height / resolutionDivider;
				int pixelsX = width / resolutionDivider;

				// Lock the bitmap's bits. 
				System.Drawing.Imaging.BitmapData bitmapData =
					bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
					System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				System.Drawing.Bitmap bitmapOut = new
					System.Drawing.Bitmap(pixelsX, pixelsY,
					System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				System.Drawing.Imaging.BitmapData bitmapOutData =
					bitmapOut.LockBits(new System.Drawing.Rectangle(0, 0, pixelsX, pixelsY),
					System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

				outRow = 0;

				// Scanline for the original bitmap data.
				try
				{
					byte* pix = (byte*)(void*)bitmapData.Scan0;
					byte* pixOut = (byte*)(void*)bitmapOutData.Scan0;

					// Calculate offset.
					int nOffset = bitmapData.Stride;
					int sourceIndex;
					int targetIndex;
					int nOffsetOut = pixelsX * 4;
					int nOffsetOutAll = nOffsetOut * pixelsY;
					int nOffsetAll = width * height * 4;
					for (i = 0; i < height; i++)
					{
						outColumn = 0;
						for (j = 0; j < width; j++)
						{
							sumAllBlur = 0;
							rAll = 0;
							gAll = 0;
							bAll = 0;
							alphaAll = 0;
							// Take only centre of the pixels into account.
							if (j % resolutionDivider == 0 && i % resolutionDivider == 0)
							{
								// Box blur over a (2·blurRadius+1)² window. The centre pixel
								// counts ActualPixelWeight times and every neighbour counts once.
								// With radius 1 and weight 4, an interior sum is 8 + 4 = 12. At an
								// image corner only 3 neighbours fall inside, so the sum is 7.
								for (k = i - blurRadius; k <= i + blurRadius; k++)
								{
									for (n = j - blurRadius; n <= j + blurRadius; n++)
									{
										// Neighbours outside the image are skipped rather than
										// clamped. Edge pixels are therefore averaged over fewer
										// samples, not over repeated edge values.
										if (n >= 0 && n <= width - 1 && k >= 0 && k <= height - 1)
										{
											w = 1;
											if (n == j && k == i) w = weight;
											rAll += w * pix[k * nOffset + n * 4];
											gAll += w * pix[k * nOffset + n * 4 + 1];
											bAll += w * pix[k * nOffset + n * 4 + 2];
											alphaAll += w * pix[k * nOffset + n * 4 + 3];
											sumAllBlur += w;
										}
									}
								}
								// This case is reached only when no window pixel contributed. The
								// source pixel is then copied unchanged as one 32-bit value.
								if (sumAllBlur == 0)
								{
									targetIndex = outRow * nOffsetOut + outColumn * 4;
									sourceIndex = i * nOffset + j * 4;
									if (targetIndex < nOffsetOutAll - 4 && sourceIndex < nOffsetAll)
                                        *((int*)(pixOut + targetIndex)) = ((int)(*((uint*)(pix + sourceIndex))));

								}
								else
								{
									targetIndex = outRow * nOffsetOut + outColumn * 4;
									try
									{
										// Bounds check so that no output pixel is written past the
										// locked output buffer.
										if (targetIndex < nOffsetOutAll - 3 &&
											outRow < pixelsY && outColumn < pixelsX)
										{
											pixOut[targetIndex] = (byte)(rAll / sumAllBlur);
											pixOut[targetIndex + 1] = (byte)(gAll / sumAllBlur);
											pixOut[targetIndex + 2] = (byte)(bAll / sumAllBlur);
											pixOut[targetIndex + 3] = (byte)(alphaAll / sumAllBlur);
										}
									}
									catch (Exception)
									{
									}
								}
								// The output column advances only for sampled columns. The output
								// row advances (line 380) only for sampled rows, which keeps
								// outRow/outColumn in step with the reduced size.
								if (j % resolutionDivider == 0) outColumn++;
							}
						}
						if (i % resolutionDivider == 0)
							outRow++;
					}
					return bitmapOut;
				}
				catch (Exception)
				{
					return null;
				}
				finally
				{
					// Both bitmaps are unlocked even when processing fails. A bitmap left locked
					// cannot be locked or drawn again.
					bitmap.UnlockBits(bitmapData);
					bitmapOut.UnlockBits(bitmapOutData);
				}
			}
			/// <summary>
			/// Returns pixel colors of a bitmap.
			/// </summary>
			/// <param name="bitmapIn">Bitmap</param>
			/// <returns></returns>
			public static unsafe System.Drawing.Color[,] GetPixelColors(System.Drawing.Bitmap bitmapIn)
			{
				if (bitmapIn == null) return null;
				System.Drawing.Bitmap bitmap = bitmapIn;
				if (bitmapIn.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
					bitmap = ConvertImageToFormat32bppArgb(bitmapIn) as System.Drawing.Bitmap;

				int width = bitmap.Width;
				int height = bitmap.Height;
				System.Drawing.Color[,] returnColors = new System.Drawing.Color[width, height];

				// Lock the bitmap's bits. 
				System.Drawing.Imaging.BitmapData bitmapData =
					bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
					System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

				// Scanline for the original bitmap data.
				try
				{
					byte* pix = (byte*)(void*)bitmapData.Scan0;

					// Calculate offset.
					int nOffset = bitmapData.Stride;
					for (int i = 0; i < height; i++)
					{
						for (int j = 0; j < width; j++)
						{
							// Format32bppArgb is stored in memory as B, G, R, A bytes.
							byte b = pix[i * nOffset + j * 4];
							byte g = pix[i * nOffset + j * 4 + 1];
							byte r = pix[i * nOffset + j * 4 + 2];
							byte alpha = pix[i * nOffset + j * 4 + 3];
							returnColors[j, i] = System.Drawing.Color.FromArgb(alpha, r, g, b);
						}
					}
					return returnColors;
				}
				finally
				{
					bitmap.UnlockBits(bitmapData);
				}
			}

			/// <summary>
			/// Create grayscale map from the alpha channel of a bitmap.
			/// </summary>
			/// <param name="bitmapIn">System.Drawing.Bitmap.</param>
			/// <returns>Resulting map.</returns>
			public static unsafe System.Drawing.Bitmap CreateGrayscaleAlphaMap(System.Drawing.Bitmap bitmapIn)
			{
				System.Drawing.Bitmap bitmap = bitmapIn;
				if (bitmapIn.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
					bitmap = ConvertImageToFormat32bppArgb(bitmapIn) as System.Drawing.Bitmap;

				int width = bitmap.Width;
				int height = bitmap.Height;

				// Lock the bitmap's bits. 
				System.Drawing.Imaging.BitmapData originalBitmapData =
					bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
					System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

				System.Drawing.Bitmap bitmapOut = new
					System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				// Lock the bitmap's bits. 
				System.Drawing.Imaging.BitmapData bitmapOutData =
					bitmapOut.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
					System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

				try
				{
					byte* originalPtr = (byte*)(void*)originalBitmapData.Scan0;
					byte* outPtr = (byte*)(void*)bitmapOutData.Scan0;

					// Calculate offset.
					int originalOffset = originalBitmapData.Stride;

					for (int i = 0; i < height; i++)
					{
						for (int j = 0; j < width; j++)
						{
							byte alpha;
							int originalPixelIndex = i * originalOffset + j * 4;
							alpha = originalPtr[originalPixelIndex + 3];

							// The output has the same size and format as the source, so the source
							// stride is reused as the output offset.
							outPtr[originalPixelIndex] = alpha;
							outPtr[originalPixelIndex + 1] = alpha;
							outPtr[originalPixelIndex + 2] = alpha;
							outPtr[originalPixelIndex + 3] = 255;
						}
					}
				}
				finally
				{
					bitmap.UnlockBits(originalBitmapData);
					bitmapOut.UnlockBits(bitmapOutData);
				}
				return bitmapOut;
			}

            internal static QuadsData QuadsDataToBitmapDataDrawing(BitmapFrame bitmapFrame)
            {
                return new QuadsDataWpf(bitmapFrame, false);
            }

            internal static QuadsData[] QuadsDataToQuadsDataDrawing(BitmapFrame[] quadsDataArray, bool freeze)
            {
                int index = 0;

                try
                {
                    QuadsData[] quadsDataDrawingArray = new QuadsData[quadsDataArray.Length];
                    foreach (var item in quadsDataArray)
                    {
                        quadsDataDrawingArray[index++] = new QuadsDataWpf(item, freeze);
                    }

                    return quadsDataDrawingArray;
                }
                catch (Exception)
                {

                }
                return null;
            }

			/// <summary>
			/// Create Wpf map from all images, contained in provided folder.
			/// </summary>
			/// <param name="filePath">Folder with images.</param>
			/// <returns>Resulting map.</returns>
			public static BitmapFrame CreateMap(string filePath)
			{
				return CreateMap(LoadImages(filePath));
			}

			/// <summary>
			/// Read all supported image files in given directory as System.Drawing images.
			/// </summary>
			/// <param name="folderName">Folder name.</param>
			/// <param name="freeze">freeze the obtained images</param>
			/// <returns>Image data array.</returns>
			internal static QuadsData[] LoadImages(string folderName, bool freeze)
			{
				var imageList = new List<QuadsData>();
				foreach (var filePath in Directory.EnumerateFiles(folderName, "*.*"))
				{
					if (IsSupportedImageFile(filePath))
						imageList.Add(new QuadsDataDrawing((System.Drawing.Bitmap)System.Drawing.Image.FromFile(filePath), freeze));
				}
				return imageList.ToArray();
			}

			/// <summary>
			/// Read all supported image files in given directory to array of System.Windows.Media.Imaging.BitmapFrame
			/// </summary>
			/// <param name="folderName">Folder name.</param>
			/// <returns>Bitmap frame array.</returns>
			public static BitmapFrame[] LoadImages(string folderName)
			{
				var imageList = new List<BitmapFrame>();
				foreach (var filePath in Directory.EnumerateFiles(folderName, "*.*"))
				{
					if (IsSupportedImageFile(filePath))
						imageList.Add(BitmapFrame.Create(new Uri(filePath)));
				}
				return imageList.ToArray();
			}

			/// <summary>
			/// Create Wpf map from double[][] array.
			/// </summary>
			/// <param name="data">Data.</param>
			/// <param name="colors">Palette steps are linearly interpolated between colors[0] red .. colors[count-1] blue. More than 3 colors can be used too.</param>
			/// <param name="minValue">Double equivalent of colors[0].</param>
			/// <param name="maxValue">Double equivalent of colors[count-1].</param>
			/// <returns>Returns the map.</returns>
			public static BitmapFrame CreateMap(double[][][] data, Color[] colors, double minValue, double maxValue)
			{
				var maps = new BitmapFrame[data.Length];
				for (var i = 0; i < data.Length; i++)
				{
					maps[i] = ConvertDoubleArrayToBitmap(data[i], colors, minValue, maxValue);
				}
				return CreateMap(maps);
			}

			static void SaveJpeg(string path, int quality, BitmapFrame bitmap)
			{
				var encoder = new JpegBitmapEncoder();
				encoder.Frames.Add(bitmap);
				encoder.QualityLevel = quality;
				using (var stream = File.OpenWrite(path))
				{
					encoder.Save(stream);
				}
			}

			/// <summary>
			/// Convert a System.Windows.Media.Imaging.BitmapFrame image to Bgra32 image
			/// </summary>
			/// <param name="img">System.Windows.Media.Imaging.BitmapFrame that is black and white or 24bit rgb</param>
			/// <returns>converts the image to a bgra image</returns>
			public static BitmapFrame BitmapFrameTo32BGRA(BitmapFrame img)
			{
				// 8-bit input is treated as grey and copied into B, G and R. 24-bit input is
				// copied as three bytes per pixel. Alpha is set to opaque in both cases, and other
				// formats are returned unchanged.
				if (img.Format.BitsPerPixel == 8)
				{
					byte[] pixels = new byte[img.PixelHeight * img.PixelWidth];
					byte[] pixels2 = new byte[pixels.Length * 4];
					img.CopyPixels(pixels, img.PixelWidth, 0);
					for (int i = 0, j = 0; i < pixels.Length; i++)
					{
						pixels2[j++] = pixels[i];
						pixels2[j++] = pixels[i];
						pixels2[j++] = pixels[i];
						pixels2[j++] = 255;
					}

					return BitmapFrame.Create(BitmapSource.Create(img.PixelWidth, img.PixelHeight, 72, 72, PixelFormats.Bgra32, null, pixels2, img.PixelWidth * 4));
				}
				else if (img.Format.BitsPerPixel == 24)
				{
					byte[] pixels = new byte[img.PixelHeight * img.PixelWidth * 3];
					byte[] pixels2 = new byte[img.PixelHeight * img.PixelWidth * 4];
					int i = 0, j = 0;
					img.CopyPixels(pixels, img.PixelWidth * 3, 0);
					while (i < pixels.Length && j < pixels2.Length)
					{
						pixels2[j++] = pixels[i++];
						pixels2[j++] = pixels[i++];
						pixels2[j++] = pixels[i++];
						pixels2[j++] = 255;
					}
					return BitmapFrame.Create(BitmapSource.Create(img.PixelWidth, img.PixelHeight, 72, 72, PixelFormats.Bgra32, null, pixels2, img.PixelWidth * 4));
				}
				else return img;
			}

			/// <summary>
			/// Creates a large map from small maps.
			/// </summary>
			/// <param name="imgs">Maps.</param>
			/// <returns>Large map.</returns>
			public static BitmapFrame CreateMap(BitmapFrame[] imgs)
			{
				if (imgs.Length == 0) return null;
				var width = imgs[0].PixelWidth;
				var height = imgs[0].PixelHeight;
				// Images are laid out on a square grid whose side is ceil(sqrt(count)), so 5
				// images use a 3×3 grid and leave 4 cells empty. All cells are sized from the
				// first image, so every image must have the same pixel size.
				var size = (int)Math.Ceiling(Math.Sqrt(imgs.Length));
				// Each cell carries a 2-pixel border (one on each side). With 10×10 tiles on a 3×3
				// grid the map is 36×36.
				var w = width * size + (size * 2);
				var h = height * size + (size * 2);
				var pixels = new int[h * w];

				for (var i = 0; i < imgs.Length; i++)
				{
					// x is the tile row and y the tile column, so tiles fill the grid left to
					// right and then top to bottom.
					var x = i / size;
					var y = i % size;

					// Start offset of the tile inside the int pixel array. "+ w + 1" skips the
					// cell's 1-pixel top and left border. With 10×10 tiles, size 3 (w = 36) and i
					// = 4, dest = 10 + 360 + 2 + 72 + 1 + 36 = 481, which is row 13, column 13.
					var dest = (y * width) + (x * height * w) + (y * 2) + (x * w * 2) + 1 + w;
					var src = 0;

					// Source pixels are normalised to 32-bit BGRA first, so each source pixel maps
					// to exactly one int of the map.
					var img = BitmapFrameTo32BGRA(imgs[i]);
					var pix = new int[img.PixelHeight * img.PixelWidth];

					img.CopyPixels(pix, img.PixelWidth * 4, 0);

					for (var yy = 0; yy < height; yy++)
					{
						for (var xx = 0; xx < width; xx++)
						{
							pixels[dest++] = pix[src++];
						}
						// After width pixels, skip the rest of the map row so that dest lands on
						// the same column of the next row.
						dest += w - width; // increment to the next row
					}
				}
				var map = BitmapFrame.Create(BitmapSource.Create(w, h, 72, 72, PixelFormats.Bgra32, null, pixels, w * 4));
				map.Freeze();
				return map;
			}

			/// <summary>
			/// Create map of colors using linear interpolation.
			/// </summary>
			/// <param name="array">Values.</param>
			/// <param name="colors">Color values.</param>
			/// <param name="minValue">Minimum value.</param>
			/// <param name="maxValue">Maximum value.</param>
			/// <returns>Returns color values.</returns>
			public static BitmapFrame ConvertDoubleArrayToBitmap(double[][] array, Color[] colors, double minValue, double maxValue)
			{
				if (array == null) return null;
				if (colors == null) return null;
				if (array.Length == 0) return null;
				if (colors.Length == 0) return null;
				var stepCount = colors.Length;

				byte[] colorsA = new byte[stepCount];
				byte[] colorsR = new byte[stepCount];
				byte[] colorsG = new byte[stepCount];
				byte[] colorsB = new byte[stepCount];
				for (var i = 0; i < stepCount; i++)
				{
					colorsA[i] = colors[i].A;
					colorsR[i] = colors[i].R;
					colorsG[i] = colors[i].G;
					colorsB[i] = colors[i].B;
				}
				// The map is width = length of the first row and height = number of rows. Every
				// row must be at least as long as the first one.
				return ConvertDoubleArrayToBitmap(array, array[0].Length, array.Length, maxValue, minValue, colors.Length, colorsA, colorsR, colorsG, colorsB);
			}

			/// <summary>
			/// Create map of colors using linear interpolation.
			/// </summary>
			/// <param name="array">Values.</param>
			/// <param name="width">Map width.</param>
			/// <param name="height">MAp height.</param>
			/// <param name="maxValue">Maximum value.</param>
			/// <param name="minValue">Minimum value.</param>
			/// <param name="stepCount">Count of palette steps.</param>
			/// <param name="colorsA">An array of bytes that contains alpha values for the point.</param>
			/// <param name="colorsR">An array of bytes that contains red color values for the point.</param>
			/// <param name="colorsG">An array of bytes that contains green color values for the point.</param>
			/// <param name="colorsB">An array of bytes that contains blue color values for the point.</param>
			/// <returns>Returns color values.</returns>
			public static BitmapFrame ConvertDoubleArrayToBitmap(double[][] array, int width, int height, double maxValue, double minValue, int stepCount, byte[] colorsA, byte[] colorsR, byte[] colorsG, byte[] colorsB)
			{
				var pixels = new byte[width * height * 4];
				var widthBy4 = width * 4;
				int i, j, index;

				// Width of one palette segment. With 3 colours and a range of 0..100, step = 50. A
				// value of 75 gives index 1 and progress 0.5, i.e. halfway between colors[1] and
				// colors[2]. A single colour gives a divisor of 0.
				double step = (maxValue - minValue) / (stepCount - 1);
				for (i = 0; i < height; i++)
				{
					for (j = 0; j < width; j++)
					{
						var dataValueSub = array[i][j] - minValue;
						var paletteIndex = (int)(dataValueSub / step);
						var progress = (dataValueSub % step) / step;
						var palIndFl = paletteIndex;
						var palInd = paletteIndex + 1;
						// Values at or above the last step, or below minValue, are clamped to the
						// end colours without blending.
						if (paletteIndex >= stepCount - 1) palIndFl = palInd = stepCount - 1;
						if (paletteIndex < 0) palIndFl = palInd = 0;
						index = i * widthBy4 + j * 4;
						// Bytes are stored in BGRA order, which matches PixelFormats.Bgra32 below.
						pixels[index] = (byte)(colorsB[palIndFl] + progress * (colorsB[palInd] - colorsB[palIndFl]));
						pixels[index + 1] = (byte)(colorsG[palIndFl] + progress * (colorsG[palInd] - colorsG[palIndFl]));
						pixels[index + 2] = (byte)(colorsR[palIndFl] + progress * (colorsR[palInd] - colorsR[palIndFl]));
						pixels[index + 3] = (byte)(colorsA[palIndFl] + progress * (colorsA[palInd] - colorsA[palIndFl]));
					}
				}
				return BitmapFrame.Create(BitmapSource.Create(width, height, 72, 72, PixelFormats.Bgra32, null, pixels, width * 4));
			}

			#region Create grayscale map

			/// <summary>
			/// Create Wpf indexed8 bitmap from double[][] array.
			/// </summary>
			/// <param name="array">Data.</param>
			/// <param name="colors">Palette steps are linearly interpolated between colors[0] red .. colors[count-1] blue. More than 3 colors can be used too.</param>
			/// <param name="minValue">Double equivalent of colors[0].</param>
			/// <param name="maxValue">Double equivalent of colors[count-1].</param>
			/// <returns>Returns BitmapFrame.</returns>
			public static BitmapFrame ConvertDoubleArrayToIndexed8Bitmap(double[][] array, Color[] colors, double minValue, double maxValue)
			{
				if (array == null) return null;
				if (colors == null) return null;
				if (array.Length == 0) return null;
				if (colors.Length == 0) return null;
				int stepCount = colors.Length;
				byte[] colorsA = new byte[stepCount];
				byte[] colorsR = new byte[stepCount];
				byte[] colorsG = new byte[stepCount];
				byte[] colorsB = new byte[stepCount];
				for (var i = 0; i < stepCount; i++)
				{
					colorsA[i] = colors[i].A;
					colorsR[i] = colors[i].R;
					colorsG[i] = colors[i].G;
					colorsB[i] = colors[i].B;
				}
				return ConvertDoubleArrayToIndexed8Bitmap(array, array[0].Length, array.Length, maxValue, minValue, colorsA, colorsR, colorsG, colorsB);
			}

			/// <summary>
			/// Create Wpf indexed8 bitmap from double[][] array.
			/// </summary>
			/// <param name="array">Data.</param>
			/// <param name="width">Map width.</param>
			/// <param name="height">Map height.</param>
			/// <param name="maxValue">Max value.</param>
			/// <param name="minValue">Min value.</param>
			/// <param name="colorsA">An array of bytes that contains alpha values for the point.</param>
			/// <param name="colorsR">An array of bytes that contains red color values for the point.</param>
			/// <param name="colorsG">An array of bytes that contains green color values for the point.</param>
			/// <param name="colorsB">An array of bytes that contains blue color values for the point.</param>
			/// <returns>Returns BitmapFrame.</returns>
			public static BitmapFrame ConvertDoubleArrayToIndexed8Bitmap(double[][] array, int width, int height, double maxValue, double minValue, byte[] colorsA, byte[] colorsR, byte[] colorsG, byte[] colorsB)
			{
				var pixels = new byte[width * height];
				var widthByte = width;

				// The Indexed8 format allows at most 256 palette entries. A longer colour list is
				// cut to its first 256 colours.
				var stepCount = 256;
				var paletteSize = colorsA.Length <= 256 ? colorsA.Length : 256;
				//calculate color step
				var colorStep = (maxValue - minValue) / (stepCount - 1);
				var paletteStep = (maxValue - minValue) / (paletteSize - 1);

				//create palette of 256 colors
				var colors = new Color[stepCount];
				var currIndex = 0;
				// Builds a 256-entry palette by sampling the colour ramp every colorStep. The
				// guard on line 819 stops the loop from writing past the array when floating-point
				// accumulation yields an extra iteration.
				for (var i = minValue; i < maxValue; i += colorStep)
				{
					Color newColor = new Color();
					var dataValueSub = i - minValue;
					// Index of the lower colour of the segment that holds i. The upper entry is
					// clamped to the last colour, so it is always a valid entry.
					var paletteIndex = (int)((dataValueSub / (maxValue - minValue)) * (paletteSize - 1));
					var nextIndex = Math.Min(paletteIndex + 1, paletteSize - 1);
					var progress = (dataValueSub % paletteStep) / paletteStep;
					newColor.B = (byte)(colorsB[paletteIndex] + progress * (colorsB[nextIndex] - colorsB[paletteIndex]));
					newColor.G = (byte)(colorsG[paletteIndex] + progress * (colorsG[nextIndex] - colorsG[paletteIndex]));
					newColor.R = (byte)(colorsR[paletteIndex] + progress * (colorsR[nextIndex] - colorsR[paletteIndex]));
					newColor.A = (byte)(colorsA[paletteIndex] + progress * (colorsA[nextIndex] - colorsA[paletteIndex]));
					if (currIndex >= colors.Length) break;
					colors[currIndex++] = newColor;
				}

				//assign colors
				for (var i = 0; i < height; i++)
				{
					for (var j = 0; j < width; j++)
					{
						var dataValueSub = array[i][j] - minValue;
						var paletteIndex = (int)(dataValueSub / colorStep);
						var progress = (dataValueSub % colorStep) / colorStep;
						// Rounds down to the lower entry. (int)progress is 0 whenever progress <
						// 1, so it adds a step only when the modulo rounds to a full step.
						var paletteClosestIndex = paletteIndex + (int)progress;
						// Values outside the range are clamped to the first or last palette entry.
						if (paletteIndex >= stepCount - 1) paletteClosestIndex = stepCount - 1;
						if (paletteIndex < 0) paletteClosestIndex = 0;
						var index = i * widthByte + j;
						pixels[index] = (byte)(paletteClosestIndex);
					}
				}
				return BitmapFrame.Create(BitmapSource.Create(width, height, 72, 72, PixelFormats.Indexed8, new BitmapPalette(colors), pixels, width));
			}

			#endregion

			/// <summary>
			/// Create a copy of the bitmap with the given alpha value (System.Drawing).
			/// </summary>
			/// <param name="bitmapIn">Original bitmap.</param>
			/// <param name="alpha">Bitmap alpha setting.</param>
			/// <returns>Resulting bitmap.</returns>
			public static unsafe System.Drawing.Bitmap AdjustBitmapAlpha(System.Drawing.Bitmap bitmapIn, int alpha)
			{
				System.Drawing.Bitmap bitmap = bitmapIn;
				if (bitmapIn.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
					bitmap = ConvertImageToFormat32bppArgb(bitmapIn) as System.Drawing.Bitmap;

				int width = bitmap.Width;
				int height = bitmap.Height;
				// Lock the original bitmap's bits. 
				System.Drawing.Imaging.BitmapData originalBitmapData =
					bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
					System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

				System.Drawing.Bitmap bitmapOut = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				// Lock the output bitmap's bits. 
				System.Drawing.Imaging.BitmapData bitmapOutData =
					bitmapOut.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
					System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

				try
				{
					byte* originalPtr = (byte*)(void*)originalBitmapData.Scan0;
					byte* outPtr = (byte*)(void*)bitmapOutData.Scan0;

					// Calculate offset.
					int originalOffset = originalBitmapData.Stride;

					for (int i = 0; i < height; i++)
					{
						for (int j = 0; j < width; j++)
						{
							byte r, b, g;
							int originalPixelIndex = i * originalOffset + j * 4;

							b = originalPtr[originalPixelIndex];
							g = originalPtr[originalPixelIndex + 1];
							r = originalPtr[originalPixelIndex + 2];

							outPtr[originalPixelIndex] = b;
							outPtr[originalPixelIndex + 1] = g;
							outPtr[originalPixelIndex + 2] = r;
							outPtr[originalPixelIndex + 3] = (byte)alpha;
						}
					}
				}
				finally
				{
					bitmap.UnlockBits(originalBitmapData);
					bitmapOut.UnlockBits(bitmapOutData);
				}
				return bitmapOut;
			}

			/// <summary>
			/// Returns pixel colors of a bitmap.
			/// </summary>
			/// <param name="bitmapIn">Bitmap</param>
			/// <returns></returns>
			public static unsafe System.Windows.Media.Color[][] GetPixelWpfColors(System.Drawing.Bitmap bitmapIn)
			{
				if (bitmapIn == null) return null;
				System.Drawing.Bitmap bitmap = bitmapIn;
				if (bitmapIn.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
					bitmap = ConvertImageToFormat32bppArgb(bitmapIn) as System.Drawing.Bitmap;

				int width = bitmap.Width;
				int height = bitmap.Height;

				System.Drawing.Imaging.BitmapData bitmapData =
					bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
					System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

				System.Windows.Media.Color[][] wpfColors = new System.Windows.Media.Color[width][];
				for (int i = 0; i < width; i++) wpfColors[i] = new System.Windows.Media.Color[height];

				// Scanline for the original bitmap data.
				try
				{
					byte* pix = (byte*)(void*)bitmapData.Scan0;

					// Calculate offset.
					int nOffset = bitmapData.Stride;
					for (int i = 0; i < height; i++)
					{
						for (int j = 0; j < width; j++)
						{
							byte b = pix[i * nOffset + j * 4];
							byte g = pix[i * nOffset + j * 4 + 1];
							byte r = pix[i * nOffset + j * 4 + 2];
							byte alpha = pix[i * nOffset + j * 4 + 3];

							wpfColors[j][i] = System.Windows.Media.Color.FromArgb(alpha, r, g, b);
						}
					}
					return wpfColors;
				}
				finally
				{
					bitmap.UnlockBits(bitmapData);
				}
			}

			/// <summary>
			/// Get segment of bitmap (for example for image reprojection).
			/// </summary>
			/// <param name="bitmapIn">Bitmap to get segment from.</param>
			/// <param name="firstColumnIndex">Starting column index of the segment.</param>
			/// <param name="segmentWidth">Width of the segment.</param>
			/// <param name="firstRowIndex">Index of the first row of the segment.</param>
			/// <param name="segmentHeight">Height of the segment.</param>
			/// <returns></returns>
			public static unsafe System.Drawing.Bitmap BitmapSegmentFromBitmap(System.Drawing.Bitmap bitmapIn, int firstColumnIndex, int segmentWidth, int firstRowIndex, int segmentHeight)
			{
				if (bitmapIn == null) return null;
				System.Drawing.Bitmap bitmap = bitmapIn;
				if (bitmapIn.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
					bitmap = ConvertImageToFormat32bppArgb(bitmapIn) as System.Drawing.Bitmap;

				int bitmapWidth = bitmap.Width;
				int bitmapHeight = bitmap.Height;
				if (bitmapWidth < 1 || bitmapHeight < 1) return null;
				// The segment is cut back to fit the image. With width 100, first column 90 and
				// width 20, the width becomes 10.
				if (firstColumnIndex + segmentWidth > bitmapWidth) segmentWidth = bitmapWidth - firstColumnIndex;
				if (firstRowIndex + segmentHeight > bitmapHeight) segmentHeight = bitmapHeight - firstRowIndex;

				var bmpOut = new System.Drawing.Bitmap(segmentWidth, segmentHeight, bitmap.PixelFormat);
				System.Drawing.Imaging.BitmapData originalBitmapData =
					bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmapWidth, bitmapHeight),
					System.Drawing.Imaging.ImageLockMode.ReadOnly, bitmap.PixelFormat);
				System.Drawing.Imaging.BitmapData bitmapOutData =
					bmpOut.LockBits(new System.Drawing.Rectangle(0, 0, segmentWidth, segmentHeight),
					System.Drawing.Imaging.ImageLockMode.ReadWrite, bmpOut.PixelFormat);

				try
				{
					byte* originalPtr = (byte*)(void*)originalBitmapData.Scan0;
					byte* outPtr = (byte*)(void*)bitmapOutData.Scan0;

					// Calculate offset.
					int originalOffset = originalBitmapData.Stride;
					// Bytes per pixel are derived from the stride. The copy below moves 4 bytes
					// per pixel.
					int bytesPerPixel = originalOffset / bitmapWidth;

					int outWidth = segmentWidth * bytesPerPixel;

					for (int i = firstRowIndex; i < firstRowIndex + segmentHeight; i++)
					{
						for (int j = firstColumnIndex; j < firstColumnIndex + segmentWidth; j++)
						{
							int posnInY = i - firstRowIndex;
							int posnInX;
							posnInX = j - firstColumnIndex;
							*((int*)(outPtr + (posnInY * outWidth) + (posnInX * 4))) = ((int)(*((uint*)(originalPtr + (i * originalOffset) + (j * 4)))));
						}
					}
				}
				finally
				{
					bitmap.UnlockBits(originalBitmapData);
					bmpOut.UnlockBits(bitmapOutData);
				}
				return bmpOut;
			}

			/// <summary>
			/// Get all control in target control. Goes recursively trough controls
			/// taht are in target control.
			/// </summary>
			/// <param name="control">Source control.</param>
			/// <param name="getSubControls">Get all control in target control. Goes recursively trough controls
			/// taht are in target control.</param>
			/// <returns>Returns the controls.</returns>
			public static List<System.Windows.Forms.Control> GetAllControls(System.Windows.Forms.Control control, bool getSubControls)
			{
				List<System.Windows.Forms.Control> subControls = new List<System.Windows.Forms.Control>();
				foreach (System.Windows.Forms.Control childControl in control.Controls)
				{
					subControls.Add(childControl);
					if (getSubControls)
					{
						var subSubControls = GetAllControls(childControl, getSubControls);
						subControls.AddRange(subSubControls);
					}
				}
				return subControls;
			}

			internal static QuadsData BitmapSourceArrayToImage(QuadsData[] images, bool releaseImages = true)
			{
                if (images != null && images.Length > 0)
                {
                    var size = images[0].GetSize();
                    int imgWidth = (int)size.Width;
                    int imgHeight = (int)size.Height;
                    // Same square-grid layout as CreateMap: grid side ceil(sqrt(count)), with 2
                    // pixels of border per cell.
                    int imageSize = (int)Math.Ceiling(Math.Sqrt(images.Length));

                    int w = (imgWidth + 2) * imageSize;
                    int h = (imgHeight + 2) * imageSize;
                    
                    var pixels = new byte[h * w * 4];

                    // Tiles are written in parallel. Each index writes only to its own cell of the
                    // canvas, so the threads never touch the same bytes.
                    Parallel.For(0, images.Length,
                        i =>
                        {
                            var pix = images[i].CopyPixels(false);
                            QuadsDataToImageArrayInternal(i, imageSize, imgWidth, imgHeight, pix, pixels);
                            // When releaseImages is true, the caller's array entries are set to
                            // null as they are consumed. The caller must not reuse the array
                            // afterwards.
                            if (releaseImages)
                            {
                                images[i] = null;
                            }
                        }
                    );

                    return new BitmapSourceByteArray(pixels, new ElvaRo.RenderingDefinitions.SizeFloat(w, h), w * 4);
                }
                return null;
            }
			/// <summary>
			/// read quadsData images to images array - resulting bigger quadsData 
			/// it is important to have same sized images
			/// </summary>
			static void QuadsDataToImageArrayInternal(int i, int size, int width, int height, byte[] pix, byte[] canvas)
			{
				int x = i / size;
				int y = i % size;
				int bytesPerPixel = 4;
				int cellWidth = (width + 2) * bytesPerPixel;
				int rowWidth = (width + 2) * size * bytesPerPixel;
				// Byte-based counterpart of the tiling above: one border row (rowWidth) plus one
				// border pixel (bytesPerPixel) is skipped before the first copied pixel. With
				// width 10, height 10 and size 3, cellWidth = 48 and rowWidth = 144. Tile i = 4
				// starts at 48 + 4 + 1728 + 144 = 1924.
				int dest = y * cellWidth + bytesPerPixel + x * rowWidth * (height + 2) + rowWidth;
				int src = 0;
				int pixelWidth = width * bytesPerPixel;

				for (int yy = 0; yy < height; yy++)
				{
					//copy the x row of the source to the destination row
					System.Array.Copy(pix, src, canvas, dest, pixelWidth);
					src += pixelWidth;
					dest += rowWidth;
				}
			}

			#endregion


			#region 3d
			/// <summary>
			/// Rotate 3D coordinate around coordinate origin.
			/// </summary>
			/// <param name="point">Point to be transformed.</param>
			/// <param name="angleAboutXAxis">Angle to rotate about x axis.</param> 
			/// <param name="angleAboutYAxis">Angle to rotate about y axis.</param> 
			/// <param name="angleAboutZAxis">Angle to rotate about z axis.</param> 
			/// <returns>Returns transformed point.</returns>
			public static PointDouble3D Rotate3DCoordinate(PointDouble3D point, double angleAboutXAxis, double angleAboutYAxis, double angleAboutZAxis)
			{
				// Angles are in degrees. Rotation about Y is used as yaw, about X as pitch and
				// about Z as roll, with single-precision maths.
				var vect = new SharpDX.Vector3((float)point.X, (float)point.Y, (float)point.Z);

				var mat1 = SharpDX.Matrix.RotationYawPitchRoll(
					(float)(Math.PI * angleAboutYAxis / 180.0),
					(float)(Math.PI * angleAboutXAxis / 180.0),
					(float)(Math.PI * angleAboutZAxis / 180.0));

				var vectRotated = SharpDX.Vector3.Transform(vect, mat1);
				return new PointDouble3D(vectRotated.X, vectRotated.Y, vectRotated.Z);
			}
			#endregion
			#region Combined

			/// <summary>
			/// Rounds a double value to the nearest value with the
			/// defined interval.
			/// </summary>
			/// <param name="value">Value to be rounded.</param>
			/// <param name="interval">Interval step.</param>
			/// <returns>Returns rounded value.</returns>
			public static double RoundToNearestInterval(double value, double interval)
			{
				// The lower bound is the multiple of interval at or below value. For 7 and 5 the lower bound is 5 and
				// the upper bound 10. 7 − 5 = 2 < 3, so the result is 5. An exact tie goes to the
				// upper value.
				var intervalLower = Math.Floor(value / interval) * interval;
				var intervalUpper = intervalLower + interval;

				return ((value - intervalLower) < (intervalUpper - value)) ? intervalLower : intervalUpper;
			}

			internal static void ApplyLowerAndUpperBounds(ref double value, double lowerBound, double upperBound)
			{
				// Any value inside the bounds that is below 1e-300, including 0 and negatives, is
				// raised to 1e-300, so the result within the bounds is always positive.
				if (value < lowerBound) value = lowerBound;
				else if (upperBound < value) value = upperBound;
				else if (value < 1e-300) value = 1e-300;
			}


			internal static double RoundToNearestPowerOfTen(double value, double pow)
			{
				// Chooses the nearer of the two surrounding powers, measured linearly. For 300
				// with base 10, log = 2.48, the bounds are 100 and 1000, and 100 is returned. For
				// an exact power, floor equals ceiling and the value is returned as is.
				var power = Math.Log(value, pow);
				var powerLower = Math.Pow(pow, (int)Math.Floor(power));
				var powerUpper = Math.Pow(pow, (int)Math.Ceiling(power));
				return (value - powerLower < powerUpper - value) ? powerLower : powerUpper;
			}

			public static double ConvertTicksToSeconds(long ticks)
			{
				// One tick is 100 ns, so 1e7 ticks make one second. Formatting and parsing both
				// use the current culture, so the decimal separator round-trips.
				return Convert.ToDouble((ticks / 1e7).ToString());
			}

			/// <summary>
			/// Calculate gradient value between two colors.
			/// </summary>
			/// <param name="colorFrom">Beginning color.</param>
			/// <param name="colorTo">Ending color.</param>
			/// <param name="positionPercents">Gradient position [0..100].</param>
			/// <returns>Returns color in relative distance [colorFrom..colorTo] from colorFrom.</returns>
			public static System.Windows.Media.Color CalcGradient(System.Windows.Media.Color colorFrom, System.Windows.Media.Color colorTo, double positionPercents)
			{
				if (positionPercents <= 0d) return colorFrom;
				if (positionPercents >= 100d) return colorTo;
				// Each channel is interpolated separately and truncated toward zero. From 0 to 200
				// at 25% gives 50 for that channel.
				return System.Windows.Media.Color.FromArgb(
					(byte)(colorFrom.A + (int)((positionPercents * (colorTo.A - colorFrom.A)) / 100.0))
					, (byte)(colorFrom.R + (int)((positionPercents * (colorTo.R - colorFrom.R)) / 100.0))
					, (byte)(colorFrom.G + (int)((positionPercents * (colorTo.G - colorFrom.G)) / 100.0))
					, (byte)(colorFrom.B + (int)((positionPercents * (colorTo.B - colorFrom.B)) / 100.0))
					);
			}
            /// <summary>
            /// calculate color value between two colors - faster version than the one accepting WPF Color values - 
            /// it is because the 'color math' is done as an int
            /// </summary>
            /// <param name="colorFrom">starting color</param>
            /// <param name="colorTo">ending color</param>
            /// <param name="positionPercents">position between 0% and 100%</param>
            /// <returns></returns>
            internal static int CalculateColorBetween(int colorFrom, int colorTo, double positionPercents)
            {

                if (positionPercents <= 0d) return colorFrom;
                if (positionPercents >= 100d) return colorTo;

                // Percent is converted to a 0..1 fraction once, so each channel needs only one
                // multiply.
                float positionPercentsFloat = (float)positionPercents / 100f;

                unchecked
                {
                    int colorFromInt = colorFrom;
                    uint colorToInt = (uint)colorTo;

                    #region extract int into bytes
                    // Packed layout is A in bits 24–31, R in 16–23, G in 8–15 and B in 0–7. The A
                    // shift goes through uint so that the sign bit does not spread into the
                    // result.
                    int fromA = (int)(((uint)colorFromInt & 0xFF000000) >> 24);
                    int fromR = (colorFromInt & 0x00FF0000) >> 16;
                    int fromG = (colorFromInt & 0x0000FF00) >> 8;
                    int fromB = (colorFromInt & 0x000000FF);

                    int toA = (int)((colorToInt & 0xFF000000) >> 24);
                    int toR = (((int)colorToInt) & 0x00FF0000) >> 16;
                    int toG = (((int)colorToInt) & 0x0000FF00) >> 8;
                    int toB = (((int)colorToInt) & 0x000000FF);
                    #endregion

                    // Each channel result stays within 0..255 because it lies between its two
                    // endpoints. The recombined value therefore needs no masking.
                    int resultAInt = fromA + (int)((positionPercentsFloat * (toA - fromA)));
                    uint resultRInt = (uint)(fromR + (int)((positionPercentsFloat * (toR - fromR))));
                    uint resultGInt = (uint)(fromG + (int)((positionPercentsFloat * (toG - fromG))));
                    uint resultBInt = (uint)(fromB + (int)((positionPercentsFloat * (toB - fromB))));
                    #region combine int from bytes
                    return (resultAInt << 24) | ((int)resultRInt << 16) | ((int)resultGInt << 8) | (int)resultBInt;
                    #endregion
                }
            }

            /// <summary>
            /// Calculate polygon area.
            /// </summary>
            /// <param name="points">Polygon points. Points must be arranged in a clockwise or counterclockwise order.</param>
            /// <returns>The calculated area. If the points are in clockwise order, the area is positive; if the points are counterclockwise, the area is negative.</returns>
            public static double CalcPolygonArea(PointDouble2D[] points)
            {
                var countCorners = points.Length;
                double area = 0.0;
                var j = countCorners - 1;
                // Shoelace formula over every edge (j, i), including the closing edge from the
                // last point to the first. For the unit square (0,0),(1,0),(1,1),(0,1), the terms
                // sum to 2, so the area is 1.
                for (var i = 0; i < countCorners; j = i++)
                {
                    area +=
                        (points[j].m_X * points[i].m_Y) -
                        (points[i].m_X * points[j].m_Y);
                }
                return area * 0.5;
            }
            internal static double CalcPolygonArea(ElvaRo.RenderingDefinitions.PointFloat[] points)
            {
                var countCorners = points.Length;
                double area = 0.0;
                var j = countCorners - 1;
                for (var i = 0; i < countCorners; j = i++)
                {
                    area +=
                        (points[j].X * points[i].Y) -
                        (points[i].X * points[j].Y);
                }
                return area * 0.5;
            }

			/// <summary>
			/// Calculate polygon center of gravity.
			/// </summary>
			/// <param name="points">Polygon points. Polygons can be simple or complex. A simple polygon has no
			///  intersecting boundaries, and points must be arranged in a clockwise order.</param>
			/// <returns>Center of gravity.</returns>
			public static PointDouble2D CalcPolygonCenterOfGravity(PointDouble2D[] points)
			{
				var countCorners = points.Length;
				PointDouble2D res = new PointDouble2D(0.0, 0.0);
				double xRes = 0.0;
				double yRes = 0.0;
				double area = 0.0;
				double tmp = 0.0;
				// Only edges i → i+1 are summed. The closing edge is included only when the last
				// point repeats the first. Zero area leaves the result at (0, 0).
				for (int i = 0; i < countCorners - 1; i++)
				{
					tmp = points[i].m_X * points[i + 1].m_Y -
						points[i + 1].m_X * points[i].m_Y;
					area += tmp;
					xRes += ((points[i].m_X + points[i + 1].m_X) * tmp);
					yRes += ((points[i].m_Y + points[i + 1].m_Y) * tmp);
				}
				var areaActual = area / 2.0;
				if (areaActual != 0.0)
				{
					// Centroid = Σ(xi + xi+1)·cross / (6·A), where A is the signed area. That sign
					// cancels out, so both vertex orders give the same point.
					res.m_X = xRes / areaActual / 6;
					res.m_Y = yRes / areaActual / 6;
				}
				return res;
			}
			internal static ElvaRo.RenderingDefinitions.PointFloat CalcPolygonCenterOfGravity(ElvaRo.RenderingDefinitions.PointFloat[] points)
			{
				var countCorners = points.Length;
				ElvaRo.RenderingDefinitions.PointFloat res = new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f);
                float xRes = 0f;
                float yRes = 0f;
                float area = 0f;
                float tmp = 0f;
				for (int i = 0; i < countCorners - 1; i++)
				{
					tmp = points[i].X * points[i + 1].Y -
						points[i + 1].X * points[i].Y;
					area += tmp;
					xRes += ((points[i].X + points[i + 1].X) * tmp);
					yRes += ((points[i].Y + points[i + 1].Y) * tmp);
				}
				var areaActual = area / 2.0f;
				if (areaActual != 0.0f)
				{
					res.X = xRes / areaActual / 6f;
					res.Y = yRes / areaActual / 6f;
				}
				return res;
			}

			/// <summary>
			/// Convert data set into array of colors using fixed interval palette. All three arrays must be not null and have Length property which is greater than zero; arrays of paletteStepValues and paletteStepColors must have same Length
			/// </summary>
			/// <param name="dataValues">Array of data values.</param>
			/// <param name="paletteStepValues">Array of data values, that correspond to palette steps.</param>
			/// <param name="paletteStepColors">Array of palette step colors.</param>
			/// <returns>Returns array of color values.</returns>
			public static int[] ConvertDataToColorsByFixedIntervalPalette(double[] dataValues, double[] paletteStepValues, System.Windows.Media.Color[] paletteStepColors)
			{
				if (paletteStepColors == null || paletteStepValues == null || dataValues == null)
					return null;
				int n = dataValues.Length;
				int paletteLength = paletteStepColors.Length;
				// Palette resolution as double.
				double resolution = ((paletteStepValues[paletteLength - 1] - paletteStepValues[0]) / (paletteLength - 1));
				int[] paletteIntStepColors = new int[paletteLength];
				for (int i = 0; i < paletteLength; i++)
					paletteIntStepColors[i] = ExtensionsClass.ColorToInt(paletteStepColors[i]);
				int firstColorInt = paletteIntStepColors[0];
				int lastColorInt = paletteIntStepColors[paletteLength - 1];
				double firstColor = paletteStepValues[0];
				double lastColor = paletteStepValues[paletteLength - 1];
				int[] res = new int[n];
				for (int i = 0; i < n; i++)
				{
					double gridValue = dataValues[i];
					// Values at or beyond the ends get the end colours directly. This also keeps
					// positionInt + 1 inside the array in the else branch.
					if (gridValue <= firstColor)
						res[i] = firstColorInt;
					else if (gridValue >= lastColor)
						res[i] = lastColorInt;
					else
					{
						double positionFull = gridValue - firstColor;
						int positionInt = (int)(positionFull / resolution);
						float fractional = (float)((positionFull % resolution) / resolution);
						unchecked
						{
							uint col1 = (uint)paletteIntStepColors[positionInt];
							int col2 = paletteIntStepColors[positionInt + 1];
							// Channels are kept in their bit positions instead of being shifted
							// down. Each difference is scaled in place, and the masks on line 1350
							// remove the carries that the fractional scaling spills into
							// neighbouring channels.
							int col1A = (((int)col1) & (int)0xFF000000);
							int col1R = (((int)col1) & 0x00FF0000);
							int col1G = (((int)col1) & 0x0000FF00);
							int col1B = (((int)col1) & 0x000000FF);
							int a = ((col2 & (int)0xFF000000) - col1A);
							int r = ((col2 & 0x00FF0000) - col1R);
							int g = ((col2 & 0x0000FF00) - col1G);
							int b = ((col2 & 0x000000FF) - col1B);
							uint colA = (uint)(col1A + (int)(fractional * a));
							uint colR = (uint)(col1R + (int)(fractional * r));
							uint colG = (uint)(col1G + (int)(fractional * g));
							uint colB = (uint)(col1B + (int)(fractional * b));
							res[i] = ((int)colA & (int)0xFF000000)
								| ((int)colR & 0x00FF0000)
								| ((int)colG & 0x0000FF00)
								| ((int)colB & 0x000000FF);
						}
					}
				}
				return res;
			}
            /// <summary>
            /// convert IntensityPoint array to 2D double array
            /// </summary>
            /// <param name="data">IntensityPoint 2D array with data</param>
            /// <returns>2D double array or null</returns>
            public static double[][] ExtractValues(IntensityPoint[,] data)
            {
                if (data == null) return null;

                int xArgs = data.GetLength(0);
                int yArgs = data.GetLength(1);

                if (xArgs == 0 || yArgs == 0) return null;

                double[][] Value = new double[xArgs][];
                for (int i = 0; i < xArgs; i++) { Value[i] = new double[yArgs]; }

                for (int x = 0; x < xArgs; x++)
                {
                    for (int y = 0; y < yArgs; y++)
                    {
                        Value[x][y] = data[x, y].Value;
                    }
                }

                return Value;
            }
            /// <summary>
            /// Convert IntensityPoint array with only values to array of IntensityPoints
            /// </summary>
            /// <param name="values">Values</param>
            /// <returns>Data points</returns>
            public static IntensityPoint[,] IntensityValuesToIntensityGridPoints(double[][] values)
            {
                if (values == null) return null;
                int argXCount = values.GetLength(0);
                if (argXCount == 0) return null;
                if (values[0] == null) return null;
                int argYCount = values[0].Length;
                IntensityPoint[,] newValues = new IntensityPoint[argXCount, argYCount];
                for (int i = 0; i < argXCount; i++) { for (int j = 0; j < argYCount; j++) { newValues[i, j].Value = values[i][j]; } }
                return newValues;
            }
            /// <summary>
            /// Bilinear interpolation.
            /// </summary>
            /// <param name="sourceArray">Original data.</param>
            /// <param name="factorX">Horizontal stretch factor.</param>
            /// <param name="factorY">Vertical stretch factor.</param>
            /// <returns></returns>
            public static double[][] InterpolateBilinear(double[][] sourceArray, int factorX, int factorY)
            {
                if (sourceArray == null) return null;
                if (factorX < 1) factorX = 1;
                if (factorY < 1) factorY = 1;

                int no_cols = sourceArray.GetLength(0);
                if (no_cols == 0) return null;
                if (sourceArray[0] == null) return null;
                int no_rows = sourceArray[0].Length;

                double exact_x = 1.0;    // zero-based: first == 0
                double exact_y = 1.0;    // zero-based
                double exact_factorX = exact_x / factorX;
                double exact_factorY = exact_y / factorY;

                // Stretched size is (n − 1)·factor + 1, so the original samples stay on the new
                // grid. 3 columns with factor 2 become 5.
                int new_cols = (no_cols - 1) * factorX + 1;
                int new_rows = (no_rows - 1) * factorY + 1;

                double[][] targetArray = new double[new_cols][];
                for (int i = 0; i < new_cols; i++)
                    targetArray[i] = new double[new_rows];

                for (int x_grid = 0; x_grid < new_cols; x_grid++)
                {
                    // Source cell to the left, plus the fractional position inside that cell in
                    // 0..1. With factor 4, x_grid = 6 gives cell 1 and 0.5.
                    int x_source_left = x_grid / factorX;
                    int x_source_right = Math.Min(x_source_left + 1, no_cols - 1);
                    double x_exact = (x_grid % factorX) * exact_factorX;

                    for (int y_grid = 0; y_grid < new_rows; y_grid++)
                    {
                        int y_source_left = y_grid / factorY;
                        int y_source_right = Math.Min(y_source_left + 1, no_rows - 1);
                        double y_exact = (y_grid % factorY) * exact_factorY;

                        double val = GetInterpolation(x_exact,
                            y_exact,
                            (double)sourceArray[x_source_left][y_source_left],
                            (double)sourceArray[x_source_right][y_source_left],
                            (double)sourceArray[x_source_left][y_source_right],
                            (double)sourceArray[x_source_right][y_source_right]);

                        targetArray[x_grid][y_grid] = val;
                    }
                }

                return targetArray;
            }
            private static double GetInterpolationOld(double x, double y, double x1, double x2, double y1, double y2, double fQ11, double fQ21, double fQ12, double fQ22)
            {
                // http://en.wikipedia.org/wiki/Bilinear_interpolation

                double lower = (y2 - y) / (y2 - y1) * ((x2 - x) / (x2 - x1) * fQ11 + (x - x1) / (x2 - x1) * fQ21);
                double upper = (y - y1) / (y2 - y1) * ((x2 - x) / (x2 - x1) * fQ12 + (x - x1) / (x2 - x1) * fQ22);
                return lower + upper;
            }
            private static double GetInterpolation(double x, double y, double fQ11, double fQ21, double fQ12, double fQ22)
            {
                /*http://en.wikipedia.org/wiki/Bilinear_interpolation
                f(0,0) = fQ11
                f(1,0) = fQ21 
                f(0,1) = fQ12
                f(1,1) = fQ22
                */

                return (1.0 - x) * ((1.0 - y) * fQ11 + y * fQ12) + x * ((1.0 - y) * fQ21 + y * fQ22);
            }

            /// <summary>
            /// Find a point at distance from p1 within the line distance2d(point1, point2).
            /// </summary>
            /// <param name="point1">Starting point.</param>
            /// <param name="point2">Ending point.</param>
            /// <param name="distanceFromP1">Find a point at this distance from p1 within the line [p1, p2].</param>
            /// <param name="result">Resulting point.</param>
            /// <returns>Retruns true if success, false if failure.</returns>
            public static bool SolvePointBetweenPoints(PointFloat point1, PointFloat point2, float distanceFromP1, out PointFloat result)
            {
                result = new PointFloat();
                float distP1_P2 = (float)Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X) + (point1.Y - point2.Y) * (point1.Y - point2.Y));
                if (distP1_P2 == 0.0f)
                    return false;
                else
                {
                    // Weighted mix of the two points. distanceFromP1 is not clamped, so values
                    // outside 0..length give points beyond the segment. Coincident points return
                    // false because the direction is undefined.
                    float distP2_P3 = distP1_P2 - distanceFromP1;
                    result.X = (distP2_P3 * point1.X + distanceFromP1 * point2.X) / distP1_P2;
                    result.Y = (distP2_P3 * point1.Y + distanceFromP1 * point2.Y) / distP1_P2;
                    return true;
                }

            }
            internal static bool SolvePointBetweenPoints(ElvaRo.RenderingDefinitions.PointFloat point1, 
                ElvaRo.RenderingDefinitions.PointFloat point2, float distanceFromP1, out ElvaRo.RenderingDefinitions.PointFloat result)
            {
                result = new ElvaRo.RenderingDefinitions.PointFloat();
                float distP1_P2 = (float)Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X) + (point1.Y - point2.Y) * (point1.Y - point2.Y));
                if (distP1_P2 == 0.0f)
                    return false;
                else
                {
                    float distP2_P3 = distP1_P2 - distanceFromP1;
                    result.X = (distP2_P3 * point1.X + distanceFromP1 * point2.X) / distP1_P2;
                    result.Y = (distP2_P3 * point1.Y + distanceFromP1 * point2.Y) / distP1_P2;
                    return true;
                }

            }
            /// <summary>
            /// Calculate point between two existing points
            /// </summary>
            /// <param name="point1">First point</param>
            /// <param name="point2">Second point</param>
            /// <param name="fPercentFromP1">Relative position from point1 (0 to 1)</param>
            /// <returns>Returns resulting point</returns>
            internal static ElvaRo.RenderingDefinitions.PointFloat SolvePointBetweenPoints(
                ElvaRo.RenderingDefinitions.PointFloat point1, ElvaRo.RenderingDefinitions.PointFloat point2, float fPercentFromP1)
            {
                // The fraction is clamped to 0..1, so the result always lies on the segment.
                if (fPercentFromP1 < 0.0f) 
                    fPercentFromP1 = 0.0f;
                if (fPercentFromP1 > 1.0f) 
                    fPercentFromP1 = 1.0f;

                ElvaRo.RenderingDefinitions.PointFloat result;
                result.X = (1.0f - fPercentFromP1) * point1.X + fPercentFromP1 * point2.X;
                result.Y = (1.0f - fPercentFromP1) * point1.Y + fPercentFromP1 * point2.Y;
                return result;
            }

            /// <summary>
            /// Find a point at specific relative distance within a line [point1, point2].
            /// </summary>
            /// <param name="point1">Starting point.</param>
            /// <param name="point2">Ending point.</param>
            /// <param name="fPointPositionFromP1">Relative distance from point1, 0.0 to 1.0.</param>
            /// <returns>Returns the point.</returns>
            public static PointFloatXYZ SolvePointBetweenPoints(PointFloatXYZ point1, PointFloatXYZ point2, float fPointPositionFromP1)
            {
                PointFloatXYZ result = new PointFloatXYZ();
                if (fPointPositionFromP1 < 0.0f) fPointPositionFromP1 = 0.0f;
                if (fPointPositionFromP1 > 1.0f) fPointPositionFromP1 = 1.0f;
                result.X = (1.0f - fPointPositionFromP1) * point1.X + fPointPositionFromP1 * point2.X;
                result.Y = (1.0f - fPointPositionFromP1) * point1.Y + fPointPositionFromP1 * point2.Y;
                result.Z = (1.0f - fPointPositionFromP1) * point1.Z + fPointPositionFromP1 * point2.Z;
                return result;
            }

            internal static void GetDividerDot(SeparatorCSV sep, out char divider, out char dot)
            {
                // '.' is the standard
                divider = ',';
                dot = '.';

                if (sep == SeparatorCSV.Semicolon)
                {
                    divider = ';';
                    dot = ',';
                }
                else if (sep == SeparatorCSV.Comma)
                {
                    divider = ',';
                    dot = '.';
                }
                else if (sep == SeparatorCSV.Auto)
                {
                    // determine dot character from globalization settings
                    var local = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    // Only a comma decimal separator switches to semicolon-separated fields. Any
                    // other culture keeps comma and dot.
                    if (local != null && local.Length >= 0 && local[0] == ',')
                    {
                        // ';' is standard windows setting if dot is ','
                        divider = ';';
                        dot = ',';
                    }
                }
            }

            internal static string ConvertFromDouble(double d, char dot)
            {
                // Invariant formatting first, then the decimal point is replaced, so the output
                // never depends on the current culture.
                return d.ToString(CultureInfo.InvariantCulture).Replace(',', dot).Replace('.', dot);
            }
            internal static string ConvertFromDouble(float d, char dot)
            {
                return d.ToString(CultureInfo.InvariantCulture).Replace(',', dot).Replace('.', dot);
            }

            internal static bool ConvertToDouble(string s, char dot, out double d)
            {
                // Both ',' and '.' are normalised to '.', so "1,5" and "1.5" both read as 1.5.
                // Thousands separators are therefore not supported.
                s = s.Replace(',', dot);
                s = s.Replace('.', dot); // make sure dots and commas are treated the same, to avoid locale/incomplete files mismatch
                s = s.Replace(dot, '.');
                d = double.NaN;
                try
                {
                    if (!double.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d)) return false;
                }
                catch
                {
                    return false;
                }
                return true;
            }
            internal static bool ConvertToDouble(string s, char dot, out float d)
            {
                s = s.Replace(',', dot);
                s = s.Replace('.', dot); // make sure dots and commas are treated the same, to avoid locale/incomplete files mismatch
                s = s.Replace(dot, '.');
                d = float.NaN;
                try
                {
                    if (!float.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d)) return false;
                }
                catch
                {
                    return false;
                }
                return true;
            }
            internal static double ConvertToDouble(string s, char dot)
            {
                s = s.Replace(',', dot);
                s = s.Replace('.', dot); // make sure dots and commas are treated the same, to avoid locale/incomplete files mismatch
                s = s.Replace(dot, '.');
                double d = double.NaN;
                try
                {
                    if (!double.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d)) d = double.NaN;
                }
                catch
                {
                }
                return d;
            }

            internal static string ConvertFromDate(DateTime d)
            {
                return d.ToShortDateString();
            }
            internal static string GetStringWholeUint(Color color)
            {
                return ExtensionsClass.ColorToInt(color).ToString();
            }
            #region Check if process runs in 64-bit mode

            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern bool IsWow64Process(IntPtr hProcess, ref bool Wow64Process);

            [DllImport("kernel32.dll")]
            internal static extern uint GetSystemWow64Directory([In][Out][MarshalAs(UnmanagedType.LPStr)]  StringBuilder lpBuffer, [MarshalAs(UnmanagedType.U4)] uint uSize);

            /// <summary>
            /// Check whether the process runs in 64-bit mode.
            /// </summary>
            /// <returns>Return true if the process is in the 64-bit mode.</returns>
            public static bool Is64BitProcess()
            {
                bool procIs64 = false;     // true if the process runs under WOW64.
                System.Diagnostics.Process procSelf = System.Diagnostics.Process.GetCurrentProcess();

                bool retVal = false;


                // Check whether the process runs under WOW64.
                if (!IsWow64Process(procSelf.Handle, ref procIs64))
                {
                    return false;
                }

                // WOW64 means a 32-bit process on a 64-bit system.
                if (procIs64)
                {
                    // The system is 64-bit and the process runs in the 32-bit mode.
                    retVal = false;
                }
                else
                {
                    // Either the process runs in the 64-bit mode, or the system is 32-bit.
                    // On a 32-bit system the function GetSystemWow64Directory isn't supported.

                    StringBuilder buf = new StringBuilder(256);
                    // GetSystemWow64Directory returns 0 on a 32-bit system. A non-zero result on a
                    // non-WOW64 process means the process itself is 64-bit.
                    if (GetSystemWow64Directory(buf, (uint)buf.Length) == 0)
                    {
                        retVal = false;
                    }
                    else
                    {
                        retVal = true;
                    }
                }

                return retVal;
            }

            #endregion
            /// <summary>
            /// Calculate map distance between 2 geo coordinates using the Haversine formula.
            /// </summary>
            /// <param name="coord1">Point 1, X is longitude and Y is latitude.</param>
            /// <param name="coord2">Point 2, X is longitude and Y is latitude.</param>
            /// <returns>Returns distance in kilometers.</returns>
            public static double CalculateMapDistance(PointFloat coord1, PointFloat coord2)
            {
                return CalculateMapDistance(coord1.X, coord1.Y, coord2.X, coord2.Y);
            }
            /// <summary>
            /// Calculate map distance between 2 geo coordinates using the Haversine formula.
            /// </summary>
            /// <param name="coord1">Point 1, X is longitude and Y is latitude.</param>
            /// <param name="coord2">Point 2, X is longitude and Y is latitude.</param>
            /// <returns>Returns distance in kilometers.</returns>
            public static double CalculateMapDistance(System.Drawing.PointF coord1, System.Drawing.PointF coord2)
            {
                return CalculateMapDistance(coord1.X, coord1.Y, coord2.X, coord2.Y);
            }
            /// <summary>
            /// Calculate map distance between 2 geo coordinates using the Haversine formula.
            /// </summary>
            /// <param name="coordinate1">Point 1.</param>
            /// <param name="coordinate2">Point 2.</param>
            /// <returns>Returns distance in kilometers.</returns>
            public static double CalculateMapDistance(MapCoordinate coordinate1, MapCoordinate coordinate2)
            {
                return CalculateMapDistance(coordinate1.Longitude, coordinate1.Latitude, coordinate2.Longitude, coordinate2.Latitude);
            }
            /// <summary>
            /// Calculate map distance between 2 geo coordinates using the Haversine formula.
            /// </summary>
            /// <param name="longitude1">Longitude of point 1.</param>
            /// <param name="latitude1">Latitude of point 1.</param>
            /// <param name="longitude2">Longitude of point 2.</param>
            /// <param name="latitude2">Latitude of point 2.</param>
            /// <returns>Returns distance in kilometers.</returns>
            public static double CalculateMapDistance(double longitude1, double latitude1, double longitude2, double latitude2)
            {
                // Inputs are in degrees and are converted to radians here.
                longitude1 = (Math.PI * longitude1) / 180.0;
                longitude2 = (Math.PI * longitude2) / 180.0;
                latitude1 = (Math.PI * latitude1) / 180.0;
                latitude2 = (Math.PI * latitude2) / 180.0;

                var radLatDiff = latitude2 - latitude1;
                var radLonDiff = longitude2 - longitude1;

                var sinHalfLatDiff = Math.Sin(radLatDiff / 2.0);
                var sinHalfLonDiff = Math.Sin(radLonDiff / 2.0);

                var template = sinHalfLatDiff * sinHalfLatDiff
                    + Math.Cos(latitude1) * Math.Cos(latitude2)
                    * sinHalfLonDiff * sinHalfLonDiff;

                // Haversine formula with a mean Earth radius of 6371 km. Math.Min stops rounding
                // from pushing sqrt above 1, which would make Asin return NaN. Two points 1° of
                // latitude apart are about 111.2 km apart.
                return 2.0 * Math.Asin(Math.Min(1.0, Math.Sqrt(template))) * 6371.0;
            }

            /// <summary>
            /// Convert map coordinate to 3D point on a sphere.
            /// </summary>
            /// <param name="mapCoordinate">Map coordinate to convert.</param>
            /// <param name="sphereRadius">Sphere radius.</param>
            /// <returns>Returns produced 3D point.</returns>
            public static PointDouble3D ConvertMapCoordTo3DPointOnSphere(MapCoordinate mapCoordinate, double sphereRadius)
            {
                PointDouble3D pos3D = new PointDouble3D();

                var phi = (mapCoordinate.Latitude * Math.PI) / 180.0;
                var theta = (mapCoordinate.Longitude * Math.PI) / 180.0;

                var latitudeRadians = phi;
                // Y is up. Latitude 0, longitude 0 maps to (0, 0, −r), and longitude 90 maps to
                // (r, 0, 0).
                pos3D.Y = sphereRadius * Math.Sin(latitudeRadians);

                var xzRadius = Math.Cos(latitudeRadians) * sphereRadius;

                var longitudeRadians = theta;

                pos3D.X = xzRadius * Math.Sin(longitudeRadians);
                pos3D.Z = -xzRadius * Math.Cos(longitudeRadians);

                return pos3D;
            }
            /// <summary>
            /// Calculate spherical angles for map coordinate. The values are same that could be given to 3D chart spherical camera system coordinates.
            /// </summary>
            /// <param name="coordinate">Map coordinate.</param>
            /// <param name="sphereRadius">Sphere radius.</param>
            /// <param name="phi">Phi angle.</param>
            /// <param name="theta">theta angle.</param>
            public static void CalculateMapCoordSphericalAngles(MapCoordinate coordinate, double sphereRadius, out double phi, out double theta)
            {
                var p = ConvertMapCoordTo3DPointOnSphere(coordinate, sphereRadius);
                phi = Math.Asin(p.Z / sphereRadius) * 180d / Math.PI;
                var v = (Math.Sqrt(p.X * p.X + p.Y * p.Y));
                theta = -Math.Acos(p.X / v) * 180d / Math.PI;
            }
            /// <summary>
            /// Create map coordinate array with values between min and max limits.
            /// </summary>
            /// <param name="beginPoint">First coordinate.</param>
            /// <param name="endPoint">Final coordinate.</param>
            /// <param name="angleStep">Maximum distance between each coordinate.</param>
            /// <param name="millsMap">If true, latitudes from -180 to 180 are produced.</param>
            /// <returns>Returns array of coordinates.</returns>
            static MapCoordinate[] CreateCoordLimits(MapCoordinate beginPoint, MapCoordinate endPoint, double angleStep, bool millsMap)
            {
                var latitudeLimitMin = Math.Min(beginPoint.Latitude, endPoint.Latitude);
                var latitudeLimitMax = Math.Max(beginPoint.Latitude, endPoint.Latitude);
                var longitude = beginPoint.Longitude;
                if (millsMap == true)
                {
                    latitudeLimitMin = -180;
                    latitudeLimitMax = 180;
                }
                var coordContainer = new List<MapCoordinate>();
                // Stepping runs one step past the maximum and clamps the last value, so the end
                // latitude is always included. From −10 to 10 with step 7, this gives −10, −3, 4,
                // 10. A step ≤ 0 never ends the loop.
                for (var x = latitudeLimitMin; x < latitudeLimitMax + angleStep; x += angleStep)
                {
                    var lat = x;
                    if (x > latitudeLimitMax) lat = latitudeLimitMax;

                    coordContainer.Add(new MapCoordinate(lat, longitude));
                }
                return coordContainer.ToArray();
            }
            /// <summary>
            /// Calculate full Great Circle route between begin and end point. It defines closest path between two points on a sphere.
            /// </summary>
            /// <param name="beginPoint">Starting point.</param>
            /// <param name="endPoint">End poitn.</param>
            /// <param name="angleStep">Distance between individual points on the route.</param>
            /// <returns>Returns array of coordinates.</returns>
            public static MapCoordinate[] CalculateSphereFullGreatCircleCoords(MapCoordinate beginPoint, MapCoordinate endPoint, double angleStep)
            {
                // Equal longitudes describe a meridian, which the great-circle parameters below
                // cannot represent (the longitude span would be zero), so the meridian is built
                // directly.
                if (beginPoint.Longitude == endPoint.Longitude)
                {
                    return CreateCoordLimits(beginPoint, endPoint, angleStep, true);
                }

                double alpha;
                double beta;
                double theta;
                if (!CalculateParamsGreatCircle(beginPoint, endPoint, out alpha, out beta, out theta))
                    return null;

                return CalcGreatCircleCoords(-180, 180, angleStep, alpha, beta);
            }
            /// <summary>
            /// Find the great circle parameters.
            /// Code adapted from the code from PowerBasic article http://powerbasic.com/support/pbforums/showthread.php?t=20993 .
            /// </summary>
            /// <param name="beginPoint">Starting map point.</param>
            /// <param name="endPoint">Ending map point.</param>
            /// <param name="alpha">Resulting alpha parameter.</param>
            /// <param name="beta">Resulting beta parameter.</param>
            /// <param name="theta">Resulting theta parameter.</param>
            /// <returns>Returns true if success.</returns>
            private static bool CalculateParamsGreatCircle(MapCoordinate beginPoint, MapCoordinate endPoint, out double alpha, out double beta, out double theta)
            {
                var beginLat = beginPoint.Latitude;            //Lat1
                var beginLon = beginPoint.Longitude;           //Lon1
                var endLat = endPoint.Latitude;              //Lat2
                var endLon = endPoint.Longitude;                //Lon2

                alpha = 0d;
                beta = 0d;
                theta = 0d;

                // Identical points define no unique great circle, so false is returned.
                if (beginLat == endLat && beginLon == endLon) return false;

                var longitudeDifference = endLon - beginLon;
                // Sign is the opposite of the raw difference. It is used only when a difference
                // over 180° is wrapped the short way round. For 170 → −170, the difference −340
                // becomes 20.
                var sign = -longitudeDifference / Math.Abs(longitudeDifference);

                if (Math.Abs(longitudeDifference) > 180)
                {
                    longitudeDifference = ((360 - Math.Abs(longitudeDifference)) * sign);
                }

                var lat1Rad = beginLat * Math.PI / 180;
                var lon1Rad = beginLon * Math.PI / 180;
                var lat2Rad = endLat * Math.PI / 180;
                var lon2Rad = longitudeDifference * Math.PI / 180;

                var temp1 = (Math.Sin(lat1Rad) * Math.Sin(lat2Rad)) + (Math.Cos(lat1Rad) * Math.Cos(lat2Rad) * Math.Cos(lon2Rad));
                // Central angle between the points. An angle of 180° means antipodal points, which
                // lie on infinitely many great circles.
                temp1 = Math.Acos(temp1);

                //If temp1 = 180 then the points are antipodal, exit...
                if (temp1 * 180 / Math.PI == 180) return false;

                var temp2 = (Math.Sin(lat2Rad) - (Math.Cos(temp1) * Math.Sin(lat1Rad))) / (Math.Sin(temp1) * Math.Cos(lat1Rad));
                temp2 = Math.Acos(temp2);

                theta = temp2 * 180 / Math.PI;

                if (longitudeDifference < 0)
                    theta = 360 - theta;

                temp2 = theta * Math.PI / 180;
                // alpha is the longitude where the circle crosses the equator (the node),
                // normalised to 0..2π. beta is the tangent of the circle's inclination. Latitude
                // then follows as atan(beta·sin(lon − alpha)).
                var defaultGuess = Math.Atan(Math.Sin(lat1Rad) * Math.Tan(temp2));

                if (Math.Tan(temp2) < 0)
                    defaultGuess += Math.PI;


                var guess = lon1Rad;
                if (lon1Rad < 0)
                    guess += 2 * Math.PI;

                defaultGuess = guess - defaultGuess;
                if (defaultGuess < 0)
                {
                    defaultGuess += 2 * Math.PI;
                }

                if (defaultGuess > 2 * Math.PI)
                {
                    defaultGuess -= 2 * Math.PI;
                }

                var betax = Math.Acos(Math.Sin(temp2) * Math.Cos(lat1Rad));

                // An inclination of exactly 90° would make the tangent infinite, so such circles
                // are rejected.
                if (betax == PiOver2Double)
                {
                    return false;
                }

                betax = Math.Abs(Math.Tan(betax));

                alpha = defaultGuess;
                beta = betax;

                return true;
            }
            /// <summary>
            /// Calculate full path between given begin and end longitudes.
            /// </summary>
            /// <param name="longitudeBegin">Begin longitude.</param>
            /// <param name="longitudeEnd">End longitude.</param>
            /// <param name="angleStep">Increase angle for every iteration.</param>
            /// <param name="alpha">Great circle alpha parameter.</param>
            /// <param name="beta">Great circle beta parameter.</param>
            /// <returns>Returns array of coordinates.</returns>
            private static MapCoordinate[] CalcGreatCircleCoords(double longitudeBegin, double longitudeEnd, double angleStep, double alpha, double beta)
            {
                var coordContainer = new List<MapCoordinate>();
                for (var x = longitudeBegin; x < longitudeEnd + angleStep; x += angleStep)
                {
                    var lon = x;
                    if (x > longitudeEnd) lon = longitudeEnd;
                    // Longitudes are moved into 0..360 to match alpha, which is in 0..2π. The
                    // output longitudes therefore use 0..360, not −180..180.
                    if (lon < 0) lon += 360;
                    // Calculate latitude for the longitude.
                    var temp3 = (lon * Math.PI / 180) - alpha;
                    if (temp3 < 0) temp3 += 2 * Math.PI;

                    var lat = Math.Atan(Math.Sin(temp3) * beta) * 180 / Math.PI;
                    coordContainer.Add(new MapCoordinate(lat, lon));
                }

                return coordContainer.ToArray();
            }
            /// <summary>
            /// Calculate spherical route between two geo coordinates.
            /// </summary>
            /// <param name="beginPoint">Starting coordinate.</param>
            /// <param name="endPoint">Ending coordinate.</param>
            /// <param name="sphereRadius">Sphere radius.</param>
            /// <param name="angleStep">Angle step to create given amount of points along the route.</param>
            /// <returns>Returns array of map coordinates. NULL if beginPoint and endPoint are the same.</returns>
            public static MapCoordinate[] CalculateSphericalRoute(MapCoordinate beginPoint, MapCoordinate endPoint, double sphereRadius, double angleStep)
            {
                if (beginPoint.Longitude == endPoint.Longitude)
                {
                    return CreateCoordLimits(beginPoint, endPoint, angleStep, false);
                }

                double alpha;
                double beta;
                double theta;
                if (!CalculateParamsGreatCircle(beginPoint, endPoint, out alpha, out beta, out theta))
                    return null;

                var min = Math.Min(beginPoint.Longitude, endPoint.Longitude);
                var maxo = Math.Max(beginPoint.Longitude, endPoint.Longitude);

                // A span over 180° is walked the short way across the antimeridian. For 170 and
                // −170 the walk runs from 170 to 190.
                if (maxo - min > 180d)
                {
                    min = Math.Max(beginPoint.Longitude, endPoint.Longitude);
                    maxo = Math.Min(beginPoint.Longitude, endPoint.Longitude) + 360;
                }

                return CalcGreatCircleCoords(min, maxo, angleStep, alpha, beta);

            }

            /// <summary>
            /// Convert degrees-minutes-seconds to degrees value.
            /// </summary>
            /// <param name="degrees">Degrees value.</param>
            /// <param name="arcMinutes">Arc minutes value.</param>
            /// <param name="arcSeconds">Arc seconds value.</param>
            /// <param name="postfix">Postfix that defines negative value.</param>
            /// <returns>Returns calculated value.</returns>
            public static double ConvertMapCoordDMSToDegrees(uint degrees, uint arcMinutes, double arcSeconds, CoordPostfix postfix)
            {
                if (arcSeconds < 0) arcSeconds = -arcSeconds;
                // 10° 30′ 0″ gives 10 + 1800/3600 = 10.5. The sign of the seconds is ignored, and
                // W/S makes the result negative.
                var sum = (arcMinutes * 60d + arcSeconds) / 3600;
                var result = degrees + sum;
                if (postfix == CoordPostfix.W || postfix == CoordPostfix.S)
                    return -result;
                return result;
            }
            /// <summary>
            /// Convert degrees-minutes-seconds to decimal degrees.
            /// </summary>
            /// <param name="degrees">Degrees value.</param>
            /// <param name="arcMinutes">Arc minutes value.</param>
            /// <param name="arcSeconds">Arc seconds value.</param>
            /// <returns>Returns calculated value.</returns>
            public static double ConvertMapCoordDMSToDegrees(int degrees, uint arcMinutes, double arcSeconds)
            {
                if (arcSeconds < 0) arcSeconds = -arcSeconds;
                var sum = (arcMinutes * 60d + arcSeconds) / 3600;
                var result = degrees < 0 ? degrees - sum : degrees + sum;
                return result;
            }

            /// <summary>
            /// Compare if the coordinates are the same.
            /// </summary>
            /// <param name="p1">Point 1.</param>
            /// <param name="p2">Point 2.</param>
            /// <returns>Returns true if points are the same.</returns>
            public static bool SamePoint(PointFloat p1, PointFloat p2)
            {
                // Points closer than 0.1 on both axes count as the same point.
                return Math.Abs(p1.X - p2.X) < 0.1f && Math.Abs(p1.Y - p2.Y) < 0.1f;
            }

			#endregion

			#region Message Box

			internal static ChartMessageBoxResult ShowMessageBox(System.Windows.Controls.ContentControl contentControl, string messageBoxText, string caption = null,
				            ChartMessageBoxButton button = ChartMessageBoxButton.OK, ChartMessageBoxImage icon = ChartMessageBoxImage.None)
            {
	            return TypeConversions.ToMessageBoxResult(System.Windows.Forms.MessageBox.Show(messageBoxText, caption, TypeConversions.ToMessageBoxButtons(button), TypeConversions.ToMessageBoxIcon(icon)));
            }

			#endregion

			internal static readonly string m_sNotSupportedDataType = "Not supported data type.";

            /// <summary>
            /// Show all loaded assemblies.
            /// </summary>
            public static void ShowLoadedAssemblies()
            {
	            StringBuilder sb = new StringBuilder();
	            foreach (System.Reflection.Assembly loadedAssembly in AppDomain.CurrentDomain.GetAssemblies())
	            {
		            sb.AppendLine(loadedAssembly.GetName().Name);
	            }
	            System.Windows.Forms.MessageBox.Show(sb.ToString(), "Loaded assemblies");
            }

            #region Conversion between world and pixel coordinates
            //http://wiki.openstreetmap.org/wiki/Zoom_levels
            
            /// <summary>
            /// Calculate distance in pixels by latitude and zoom level.
            /// </summary>
            /// <param name="latitude">Latitude.</param>
            /// <param name="zoomLevel">Zoom level.</param>
            /// <returns>Distacnce in pixels.</returns>
            internal static double CalculateDistanceLatitude(double zoomLevel, double latitude)
            {
                // Metres per pixel shrink with cos(latitude). Odd multiples of 90° return 0,
                // which keeps the division away from the cos = 0 case at the poles.
                if (latitude % 90 != 0.0 || latitude % 180 == 0.0)
                    return (360.0 * zoomLevel) / (Math.Cos(MathRoutines.DegreesAsRadians(latitude)) * 6371000.0 * 2.0 * Math.PI);
                return 0.0;
            }
            /// <summary>
            /// Calculate distance in pixels by zoom level.
            /// </summary>
            /// <param name="zoomLevel">Zoom level.</param>
            /// <returns>Distacnce in pixels.</returns>
            internal static double CalculateDistanceLongitude(double zoomLevel)
            {
                // 40030173.59 m is 2π·6371000, the circumference of a sphere with the same radius
                // used above.
                return (360.0 * zoomLevel) / 40030173.59204114;
            }
            #region map vector calculation .. rotation from one vector to another
            /// <summary>
            /// Calculate angle that shows what is the rotation of map coordinates (due to a perspective).
            /// </summary>
            /// <param name="controlPoints">Array of control points.</param>
            /// <param name="isNortherlyOriented">Is the map northern or southern hemispere map. True means that the map is northern hemispere.</param>
            /// <returns>Returns the angle in degrees.</returns>
            internal static double CalculateMapVector(PointFloat[] controlPoints, bool isNortherlyOriented)
            {
                var n = controlPoints.Length;
                var accu = (double)n;
                double sumX2 = 0.0;
                double sumXY = 0.0;
                double sumX = 0.0;
                double sumY = 0.0;
                for (int i = 0; i < n; i++)
                {
                    double x = controlPoints[i].X;
                    double y = controlPoints[i].Y;
                    sumX2 += x * x;
                    sumXY += x * y;
                    sumX += x;
                    sumY += y;

                }
                // Least-squares slope of y over x through the control points. d is 0 when all x
                // values are equal, which makes the slope infinite or NaN.
                var d = accu * sumX2 - sumX * sumX;
                var m = (accu * sumXY - sumX * sumY) / d;

                // The slope is turned into an angle in degrees. Northern orientation flips its
                // sign because screen y grows downward.
                return 180 * Math.Atan2(isNortherlyOriented ? -m : m, 1) / Math.PI;
            }
            #endregion
            #region Convert Gdi+ style line parameters to internal parameters

            /// <summary>
            /// Convert Gdi+ style line parameters to internal parameters.
            /// </summary>
            /// <param name="input">Input parameters.</param>
            /// <returns>Returns Internal parameters.</returns>
            internal static LineStyleHelper ConvertLineParams(LineStyle input)
            {
                LineStyleHelper output = new LineStyleHelper();
                if ((input.m_dWidth == 1) && (input.m_enumPattern == LinePattern.Solid))
                {
                    output.m_iLength = 1;
                    output.m_iGap = 0;
                }
                else if (input.m_enumPattern == LinePattern.Solid)
                {
                    output.m_iLength = 6;
                    if (input.m_dashAlign == DashAlign.Symmetrical)
                    {
                        // With width 2, sqrt(4) = 2, so length = 8 and the gap is 24.
                        int length = 4 + 2 * (int)Math.Sqrt(input.m_dWidth + input.m_dWidth); // length couldnt be less than 4, should be bigger for bigger widths
                        output.m_iGap = length * 3;
                    }
                    else if (input.m_dashAlign == DashAlign.Opposite)
                        output.m_iGap = 3;

                }
                else
                {
                    output.m_iLength = 1;
                    output.m_iGap = 0;
                }
                return output;
            }
            #endregion

            #endregion

            /// <summary>
            /// Convert System.Drawing color to integer.
            /// </summary>
            /// <param name="color">Color.</param>
            /// <returns>ARGB value.</returns>
            public static int ColorToInt(System.Drawing.Color color)
            {
                return color.ToArgb();
            }

            /// <summary>
            /// Convert WPF color to integer.
            /// </summary>
            /// <param name="color">Color.</param>
            /// <returns>ARGB value.</returns>
            public static int ColorToInt(System.Windows.Media.Color color)
            {
                return color.A << 24 | color.R << 16 | color.G << 8 | color.B;
            }

            /// <summary>
            /// Convert WPF color to System.Drawing color.
            /// </summary>
            /// <param name="color">WPF color.</param>
            /// <returns>System.Drawing color.</returns>
            public static System.Drawing.Color MediaColorToDrawingColor(System.Windows.Media.Color color)
            {
                return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
            }

            internal static bool IsNaN(double value)
            {
                return double.IsNaN(value);
            }

            internal static bool IsNaN(float value)
            {
                return float.IsNaN(value);
            }

            internal static void Sleep(int milliseconds)
            {
                System.Threading.Thread.Sleep(milliseconds);
            }

            internal static bool DoesFileExist(string fileName)
            {
                return File.Exists(fileName);
            }

            internal static void DeleteFile(string fileName)
            {
                if (File.Exists(fileName))
                {
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch
                    {
                    }
                }
            }

            internal static System.Reflection.Assembly GetParamClassMethod(object obj, out string className, out string assemblyVersion)
            {
                Type classType = obj.GetType();
                className = classType.Name;

                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetAssembly(classType);
                assemblyVersion = assembly.GetName().Version.ToString();
                return assembly;
            }



			internal delegate bool linesCsvCheck(string lineRead);

			internal static Tuple<bool, string> ReadCsvGeneric(string fileName, SeparatorCSV separator, linesCsvCheck lineCheck)
			{
				// A missing file returns failure with an empty header.
				if (!DoesFileExist(fileName)) return new Tuple<bool, string>(false, "");

				bool res = true;
				string columns		= "";
				try
				{
					using (var sr = new StreamReader(fileName))
					{
						// The first line is treated as the header and returned. Reading stops at
						// the first data line the callback rejects.
						string headerLine = sr.ReadLine();
						columns = headerLine;

						string line = sr.ReadLine();
						bool isValid = true;
						while (isValid && line != null)
						{
							isValid = lineCheck(line);

							line = sr.ReadLine();
						}

						res = isValid;
					}
				}
				catch
				{
					res = false;
				}
				return new Tuple<bool, string>(res, columns);
			}

            #region Other

            internal static ExceptionInfo GatherExceptionInfo(ExceptionInfo exceptionInfo, GatherDataOptions options, LightningChart chart = null)
            {
                try
                {
                    // Any failure marks the info as unsuccessful but still returns what was
                    // gathered up to that point.
                    if (options.HasFlag(GatherDataOptions.GetSystemInfo))
                    {
                        exceptionInfo.SystemInfo = new SystemInfo();
                        exceptionInfo.SystemInfo.GatherSystemInfo(false);
                    }
                    if (options.HasFlag(GatherDataOptions.GetChartInfo) && (object)chart != null)
                    {
                        exceptionInfo.ChartInfo = new ChartInfo();
                        exceptionInfo.ChartInfo.GatherChartInfo(chart);
                    }
                    exceptionInfo.DataGatheringSuccessful = true;
                    return exceptionInfo;
                }
                catch
                {
                    exceptionInfo.DataGatheringSuccessful = false;
                    return exceptionInfo;
                }
            }

            /// <summary>
            /// Gather information about application.
            /// </summary>
            /// <param name="options">Combination of GatherDataOptions flags that selects the gathered information. Example, GatherDataOptions.GetSystemInfo | GatherDataOptions.GetChartInfo will get you both system and chart info</param>
            /// <param name="chart">The chart whose info you want to get. Chart is only needed if you use GatherDataOptions.GetChartInfo option.</param>
            /// <param name="path">Path, where to save the gathered info. If you use default (null), gathered info is only saved to string(and returned)</param>
            /// <param name="fileName">File name to which the data will be saved to. If fileName.EndsWith(".txt"), fileName is used as is, otherwise string.Format("Process {0}.txt") is appended.</param>
            /// <returns>Returns gathered info.</returns>
            [System.Security.SecurityCritical]
            public static string GatherApplicationInformation(GatherDataOptions options, LightningChart chart = null, string path = null, string fileName = null)
            {
                string mesage = "";

                if (options.HasFlag(GatherDataOptions.GetSystemInfo))
                {
                    try
                    {
                        mesage = "System Info";
                        SystemInfo infoSys = new SystemInfo();
                        infoSys.GatherSystemInfo(true);
                        mesage = HandleObject(mesage, infoSys);
                    }
                    catch (Exception e)
                    {
                        mesage = mesage + Environment.NewLine + Environment.NewLine +
                        "Your system doesn't allow to make a web request to www.checkip.dyndns.org. Your app should be able to access that web site to be able to detect your external IPs. https://msdn.microsoft.com/en-us/library/42kzfhzz(v=vs.110).aspx Errors: " + e;
                    }
                }
                if (options.HasFlag(GatherDataOptions.GetChartInfo))
                {
                    try
                    {
                        mesage = mesage + Environment.NewLine + Environment.NewLine + "Chart Info";
                        ChartInfo infoChart = new ChartInfo();
                        infoChart.GatherChartInfo(chart);
                        mesage = HandleObject(mesage, infoChart);
                    }
                    catch (Exception e)
                    {
                        mesage = mesage + Environment.NewLine + Environment.NewLine + "Chart Info data gathering failed for some reason. Errors: " + e;
                    }
                }

                if (options.HasFlag(GatherDataOptions.GetProcessInfo))
                {
                    try
                    {
                        mesage = mesage + Environment.NewLine + Environment.NewLine + "Processes:";
                        foreach (var process in Process.GetProcesses())
                        {
                            mesage = mesage + Environment.NewLine + "Processname: " + process.ProcessName;
                            process.Dispose();
                        }
                    }
                    catch (Exception e)
                    {
                        mesage = mesage + Environment.NewLine + Environment.NewLine + "Process Info data gathering failed for some reason. Errors: " + e;
                    }
                }
                if (options.HasFlag(GatherDataOptions.GetDxDiagInfo))
                {
                    try
                    {
                        mesage = mesage + Environment.NewLine + Environment.NewLine + "Dx Dignostics" + Environment.NewLine;
                        mesage = mesage + GetDxDignostics();

                    }
                    catch (Exception e)
                    {
                        mesage = mesage + Environment.NewLine + Environment.NewLine + "Dx Diagnostic Info data gathering failed for some reason. Errors: " + e;
                    }
                }
                if (options.HasFlag(GatherDataOptions.GetHotfixInfo))
                {
                    try
                    {
                        mesage = mesage + Environment.NewLine + Environment.NewLine + "Windows Updates" + Environment.NewLine;
                        mesage = mesage + GetHotfixInfo();

                    }
                    catch (Exception e)
                    {
                        mesage = mesage + Environment.NewLine + Environment.NewLine + "Windows Updates Info data gathering failed for some reason. Errors: " + e;
                    }
                }

                if (path != null)
                {
                    try
                    {
                        DateTime now = System.DateTime.Now;
                        if (fileName != null)
                        {
                            // A name not ending in ".txt" is wrapped, so "report" becomes
                            // "<path>/Process report.txt".
                            if (!fileName.ToLowerInvariant().EndsWith(".txt"))
                            {
                                path += string.Format("/Process {0}.txt", fileName);
                            }
                            else
                            {
                                path += "/" + fileName;
                            }
                        }
                        else
                        {
                            path += string.Format("/Process on {0}.txt", now.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture));
                        }

                        using (StreamWriter outputFile = new StreamWriter(File.Create(path)))
                        {
                            outputFile.WriteLine(mesage);
                        }
                    }
                    catch (Exception e)
                    {
                        mesage = mesage + Environment.NewLine + Environment.NewLine + "Failed saving data. Errors: " + e;
                    }
                }
                return mesage;
            }


            internal static string HandleObject(string orgData, object obj)
            {
                foreach (PropertyInfo prop in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    var value = prop.GetValue(obj, null);
                    if (value != null)
                        orgData = DeConcatenate(orgData, prop.Name, value);
                    else orgData = orgData + Environment.NewLine + prop.Name + @" is empty or null";
                }
                foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    var value = field.GetValue(obj);
                    if (value != null)
                        orgData = DeConcatenate(orgData, field.Name, value);
                    else orgData = orgData + Environment.NewLine + field.Name + @" is empty or null";
                }

                return orgData;
            }

            static string DeConcatenate(string orgData, string fieldname, object obj)
            {
                var list = obj as IList;
                if (list != null)
                {
                    orgData += Environment.NewLine + fieldname.ToString();
                    foreach (var innerObj in list)
                    {
                        orgData = orgData + Environment.NewLine + innerObj.ToString();
                        PropertyInfo[] properties = innerObj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                        foreach (PropertyInfo prop in properties)
                        {
                            var value = prop.GetValue(innerObj, null);
                            DeConcatenate(orgData, prop.Name, value);
                        }
                    }
                }
                else
                {
                    orgData = orgData + Environment.NewLine + fieldname + @": " + obj.ToString();
                }

                return orgData;
            }

            static string GetDxDignostics()
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = Path.Combine(System.Environment.SystemDirectory, "dxdiag.exe");

                string path = Path.GetTempFileName();
                try
                {
                    // dxdiag /t writes a text report to the given file. The file is read only
                    // after the process exits with code 0.
                    psi.Arguments = "/t \"" + path + "\"";
                    using (Process process = Process.Start(psi))
                    {
                        process.WaitForExit();
                        if (process.ExitCode != 0) throw new Exception("ExitCode: " + process.ExitCode.ToString());
                    }
                    return File.ReadAllText(path);
                }
                finally
                {
                    // The temporary file is removed even when the process fails.
                    try { DeleteFile(path); }
                    catch { }
                }
            }

            static string GetHotfixInfo()
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                psi.FileName = @"wmic";

                string path = Path.GetTempFileName();
                try
                {
                    psi.Arguments = "qfe list > \"" + path + "\"";
                    using (Process process = Process.Start(psi))
                    {
                        process.WaitForExit();
                        if (process.ExitCode != 0) throw new Exception("ExitCode: " + process.ExitCode.ToString());
                    }
                    return File.ReadAllText(path);
                }
                finally
                {
                    try { DeleteFile(path); }
                    catch { }
                }
            }
            #endregion
            #region Zoom to data and label area
            /// <summary>
            /// Zoom to data and label area.
            /// </summary>
            /// <param name="chart">Chart to perform zoom to.</param>
            public static void ZoomToDataAndLabelsArea(LightningChart chart)
            {
                if (chart == null) return;
                // The zoom is performed just before the next rendering.

                chart.BeforeRendering -= ChartBeforeRenderingZoom;
                chart.BeforeRendering += ChartBeforeRenderingZoom;
                chart.InvalidateVisual();
            }

            private static void ChartBeforeRenderingZoom(object sender, BeforeRenderingEventArgs e)
            {
                var chart = sender as LightningChart;
                if (chart == null) return;
                // The handler removes itself, so the zoom runs only on the next rendering.
                chart.BeforeRendering -= ChartBeforeRenderingZoom;
                switch (chart.ActiveView)
                {
                    case ActiveView.View3D: if (chart.m_view3D != null) chart.m_view3D.ZoomToFit(ZoomArea3D.DataAndLabelsArea); break;
                    case ActiveView.ViewPie3D: if (chart.m_viewPie3D != null) chart.m_viewPie3D.ZoomToFit(ZoomArea3D.DataAndLabelsArea); break;
                    case ActiveView.ViewPolar: if (chart.m_viewPolar != null) chart.m_viewPolar.ZoomToFit(ZoomAreaRound.LabelsArea); break;
                    case ActiveView.ViewSmith: if (chart.m_viewSmith != null) chart.m_viewSmith.ZoomToFit(ZoomAreaRound.LabelsArea); break;
                    case ActiveView.ViewXY: if (chart.m_viewXY != null) chart.m_viewXY.ZoomToFit(); break;
                }
            }
            #endregion
            internal static void OrderPair<T>(T v1, T v2, out T v1res, out T v2res) where T : IComparable
            {
                // Equal values take the else branch. Order is then swapped, which makes no
                // difference for equal values.
                if (v1.CompareTo(v2) < 0)
                {
                    v1res = v1;
                    v2res = v2;
                }
                else
                {
                    v1res = v2;
                    v2res = v1;
                }
            }
            /// <summary>
            /// Calculate arc tangent of two argument. Used by polar view graphs.
            /// </summary>
            /// <param name="y">Y argument.</param>
            /// <param name="x">X argument.</param>
            /// <returns></returns>
            internal static float AngleArcTan(float y, float x)
            {
                // On the y axis the ratio y/x is undefined, so the angle is returned directly:
                // +π/2 above the origin, −π/2 below it, and 0 at the origin itself.
                if (x == 0.0f)
                {
                    if (y > 0.0f) return PiOver2;
                    else if (y == 0.0f) return 0.0f;
                    return -PiOver2;
                }
                float z = y / x;
                if (Math.Abs(z) < 1.0f)
                {
                    // Fast approximation of atan2 that uses atan(z) ≈ z / (1 + 0.28·z²) for |z| <
                    // 1. For example, z = 0.5 gives 0.5 / 1.07 = 0.467 rad, against an exact
                    // 0.4636. For x < 0 the result is shifted by ±π, so the full range (-π, π] is
                    // covered.
                    float z1 = z / (1.0f + 0.28f * z * z);
                    if (x < 0.0f) return z1 + ((y < 0.0f) ? -(float)Math.PI : (float)Math.PI);
                    return z1;
                }
                else
                {
                    // For |z| ≥ 1 the identity atan(z) = π/2 − atan(1/z) is used, rewritten as π/2
                    // − z/(z² + 0.28) to avoid a second division. Negative y moves the result into
                    // the lower half-plane.
                    float z1 = PiOver2 - z / (z * z + 0.28f);
                    if (y < 0.0f) return z1 - (float)Math.PI;
                    return z1;
                }
            }

            /// <summary>
            /// Create bitmap from image on disk.
            /// </summary>
            /// <param name="fileName">File name.</param>
            /// <returns>Converted image.</returns>
            internal static QuadsData BitmapFromDisk(string fileName)
            {
                return new QuadsDataWpf(BitmapFrame.Create(new Uri(fileName)), false);
            }

            internal static void SortInPlace<T>(T a, T b, ref T lo, ref T hi) where T : IComparable
            {
                // Narrows [lo, hi] to its intersection with [a, b].
                if (lo.CompareTo(a) < 0) lo = a;
                if (b.CompareTo(hi) < 0) hi = b;
            }
            private static bool IsSupportedImageFile(string fileName)
            {
                if (!String.IsNullOrEmpty(fileName))
                {
                    var extension = Path.GetExtension(fileName).ToUpper();
                    // The extension is compared in upper case, so the match is case-insensitive.
                    return extension == ".DIB"
                        || extension == ".JPG"
                        || extension == ".JPEG"
                        || extension == ".GIF"
                        || extension == ".TIF"
                        || extension == ".TIFF"
                        || extension == ".PNG";
                }
                return false;
            }

            internal static void CloneArray<T>(T[] source, ref T[] dest)
            {
                // dest is reused when its length already matches, and reallocated otherwise. A
                // null source leaves dest unchanged.
                if (source != null)
                {
                    var count = source.Length;
                    if (dest == null || dest.Length != count)
                    {
                        dest = new T[count];
                    }
                    System.Array.Copy(source, dest, count);
                }
            }

            /// <summary>
            /// Disposes object and sets it to null.
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="armed"></param>
            internal static void SetObjectToNull<T>(ref T armed) where T : IDisposable
            {
                // Disposes the object and clears the caller's reference, so a second call does
                // nothing.
                if (armed != null)
                {
                    armed.Dispose();
                    armed = default(T);
                }
            }

            internal static void ObjectGetData(ref Color from, Color to, ref ElvaRo.RenderingDefinitions.ColorRD toW)
            {
                from = to;
                toW = TypeConversions.ColorToRD(from);
            }

            internal static void ObjectSetData(ref ElvaRo.RenderingDefinitions.ColorRD from, ElvaRo.RenderingDefinitions.ColorRD to, ref Color toW)
            {
                from = to;
                toW = TypeConversions.ColorToWpf(from);
            }

            internal static RectangleXY RectangleXYconvert(ElvaRo.RenderingDefinitions.RectangleRD rect)
            {
                return new RectangleXY()
                {
                    Height = (int)rect.Height,
                    Width = (int)rect.Width,
                    X = (int)rect.X,
                    Y = (int)rect.Y
                };
            }
            internal static ElvaRo.RenderingDefinitions.RectangleRD RectangleRDconvert(RectangleXY rect)
            {
                return new ElvaRo.RenderingDefinitions.RectangleRD()
                {
                    Height = rect.Height,
                    Width = rect.Width,
                    X = rect.X,
                    Y = rect.Y
                };
            }

            internal static void SortCustomTickCollection(CustomAxisTickCollection from, ref CustomAxisTickCollection sorted)
            {
                if (sorted == null) sorted = new CustomAxisTickCollection();
                else sorted.Clear();

                foreach (var item in from)
                {
                    sorted.Add(item);
                }

                // Insertion sort. The >= break keeps ticks with equal values in their original
                // order.
                for (int i = 1; i < sorted.Count; i++)
                {
                    CustomAxisTick item = sorted[i];
                    int j = i - 1;
                    while (j >= 0)
                    {
                        if (item.m_dValue >= sorted[j].m_dValue) break;
                        sorted[j + 1] = sorted[j];
                        j--;
                        sorted[j + 1] = item;
                    }
                }
            }

            internal static CustomAxisTickCollection RemoveDuplicities(IList<CustomAxisTick> fromList)
            {
                CustomAxisTickCollection newList = new CustomAxisTickCollection();
                newList.AddRange(fromList);
                for (int i = 1; i < newList.Count; i++)
                {
                    // Removes an adjacent duplicate, and also every invisible or grid-only tick.
                    // i-- re-tests the element that moved into slot i. Index 0 is checked
                    // separately on line 2707 because the loop starts at 1.
                    if (newList[i].m_dValue == newList[i - 1].m_dValue &&
                        newList[i].m_bVisible == newList[i - 1].m_bVisible &&
                        (newList[i].m_style == newList[i - 1].m_style || (newList[i].m_style == CustomTickStyle.Tick && newList[i - 1].m_style == CustomTickStyle.None) || (newList[i].m_style == CustomTickStyle.None && newList[i - 1].m_style == CustomTickStyle.Tick))
                        || (!newList[i].m_bVisible || newList[i].m_style == CustomTickStyle.Grid))
                    {
                        newList.RemoveAt(i--);
                    }
                }
                if (newList.Count > 0) if (!newList[0].m_bVisible || newList[0].m_style == CustomTickStyle.Grid) newList.RemoveAt(0);
                return newList;
            }
            internal static CustomAxisTickCollection RemoveDuplicitiesForGrid(IList<CustomAxisTick> fromList)
            {
                CustomAxisTickCollection newList = new CustomAxisTickCollection();
                newList.AddRange(fromList);
                for (int i = 1; i < newList.Count; i++)
                {
                    // Grid variant of the filter above: tick-only and invisible entries are
                    // dropped, and grid/none pairs at the same value are merged.
                    if (newList[i].m_dValue == newList[i - 1].m_dValue &&
                        newList[i].m_bVisible == newList[i - 1].m_bVisible &&
                        (newList[i].m_style == newList[i - 1].m_style || (newList[i].m_style == CustomTickStyle.Grid && newList[i - 1].m_style == CustomTickStyle.None) || (newList[i].m_style == CustomTickStyle.None && newList[i - 1].m_style == CustomTickStyle.Grid))
                        || (!newList[i].m_bVisible || newList[i].m_style == CustomTickStyle.Tick))
                    {
                        newList.RemoveAt(i--);
                    }
                }
                if (newList.Count > 0) if (!newList[0].m_bVisible || newList[0].m_style == CustomTickStyle.Tick) newList.RemoveAt(0);
                return newList;
            }

            internal static CustomAxisTickCollection RemoveDuplicitiesNoTicks(CustomAxisTickCollection fromList)
            {
                CustomAxisTickCollection newList = new CustomAxisTickCollection();
                newList.AddRange(fromList);
                for (int i = 1; i < newList.Count; i++)
                {
                    // && binds tighter than ||, so invisible ticks are removed regardless of their
                    // value.
                    if (newList[i].m_dValue == newList[i - 1].m_dValue &&
                        newList[i].m_bVisible == newList[i - 1].m_bVisible &&
                            newList[i].m_style == newList[i - 1].m_style
                        || (!newList[i].m_bVisible))
                    {
                        newList.RemoveAt(i--);
                    }
                }
                if (newList.Count > 0 && !newList[0].m_bVisible) newList.RemoveAt(0);
                return newList;
            }
            internal ElvaRo.RenderingDefinitions.ColorRD ObjectSetData(ElvaRo.RenderingDefinitions.ColorRD from, ref Color to)
            {
                to = TypeConversions.ColorToWpf(from);
                return from;
            }

            internal static bool DispatcherTimerIsEnabled(System.Windows.Threading.DispatcherTimer timer)
            {
                return (timer != null) ? timer.IsEnabled : false;
            }

            /// <summary>
            /// Convert a string white in #xxxxxx to a colot.
            /// </summary>
            /// <param name="hex">String to convert.</param>
            /// <returns>Resulting color.</returns>
            public static Color ConvertFromString(string hex)
            {
                return (Color)System.Windows.Media.ColorConverter.ConvertFromString(hex);
            }

            /// <summary>
            /// Create a color from HSVA values.
            /// </summary>
            /// <param name="hue">Hue (Mul by 360).</param>
            /// <param name="saturation">Saturation (Mul by 100).</param>
            /// <param name="value">Value (Mul by 100).</param>
            /// <param name="alfa">Alpha (Mul by 255).</param>
            /// <returns></returns>
            public static Color ColorHSVA(double hue, double saturation = 1, double value = 1, double alfa = 1)
            {
                hue = hue / 360;

                double temp1, temp2, temp3;
                // Hue in degrees is scaled to six 60° sectors. Hue 120 gives sector 2, which with
                // full saturation and value is pure green. saturation, value and alfa are
                // fractions in 0..1.
                temp1 = Math.Floor(hue * 6);
                temp2 = hue * 6 - temp1;
                temp3 = value * (1 - saturation);
                double temp4 = value * (1 - temp2 * saturation);
                double temp5 = value * (1 - (1 - temp2) * saturation);

                double red, green, blue;
                double sector = temp1 % 6;
                if (sector == 0) { red = value; green = temp5; blue = temp3; }
                else if (sector == 1) { red = temp4; green = value; blue = temp3; }
                else if (sector == 2) { red = temp3; green = value; blue = temp5; }
                else if (sector == 3) { red = temp3; green = temp4; blue = value; }
                else if (sector == 4) { red = temp5; green = temp3; blue = value; }
                else { red = value; green = temp3; blue = temp4; }

                // Each channel is truncated, so 1.0 maps to 255 and 0.5 maps to 127.
                return Color.FromArgb((byte)(alfa * 255), (byte)(red * 255), (byte)(green * 255), (byte)(blue * 255));
            }

            /// <summary>
            /// Convert System.Drawing.Image to image data. Images not in 32bpp ARGB format are converted first.
            /// </summary>
            /// <param name="infoImage">Image data.</param>
            /// <returns>Resulting image data.</returns>
            internal static QuadsData ConvertToQuadsDataDrawing(System.Drawing.Image infoImage)
            {
                if (infoImage == null)
                    return null;

                if (infoImage.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
                {
                    using (var scaledCopyOfImage = ConvertImageToFormat32bppArgb(infoImage))
                    {
                        return new QuadsDataDrawing(scaledCopyOfImage, false);
                    }
                }
                else
                {
                    return new QuadsDataDrawing(infoImage, false);
                }
            }
            /// <summary>
            /// Convert BitmapFrame to image data.
            /// </summary>
            /// <param name="infoImage"></param>
            /// <returns></returns>
            internal static QuadsData ConvertToQuadsDataDrawing(BitmapFrame infoImage)
            {
                return new QuadsDataWpf(infoImage, false);
            }
            internal static void CalculateBarycentricCoordinates(int x0, int y0, int x1, int y1, float cornerAX, float cornerAY, float cornerBX, float cornerBY, float cornerCX, float cornerCY, float cornerDX, float cornerDY, float px, float py, out double weight0, out double weight1, out double weight2, out int nind0, out int nind1, out int nind2, out int nind3, out int nind4, out int nind5)
            {
                // The quad ABCD is split into triangles ABC and ADC. A point inside has all three
                // barycentric weights ≥ 0. A point in neither triangle gets −1 indices. A
                // degenerate triangle makes det 0.
                double det = (cornerBY - cornerAY) * (cornerCX - cornerAX) + (cornerAX - cornerBX) * (cornerCY - cornerAY);

                weight0 = ((cornerBY - cornerAY) * (px - cornerAX) + (cornerAX - cornerBX) * (py - cornerAY)) / det;
                weight1 = ((cornerAY - cornerCY) * (px - cornerAX) + (cornerCX - cornerAX) * (py - cornerAY)) / det;

                weight2 = 1 - weight0 - weight1;

                if (0 <= weight0 && 0 <= weight1 && 0 <= weight2)
                {
                    nind0 = x1;
                    nind3 = y0;
                    nind1 = x0;
                    nind4 = y0;
                    nind2 = x0;
                    nind5 = y1;
                    return;
                }

                det = (cornerAY - cornerDY) * (cornerCX - cornerDX) + (cornerDX - cornerAX) * (cornerCY - cornerDY);
                weight0 = ((cornerAY - cornerDY) * (px - cornerDX) + (cornerDX - cornerAX) * (py - cornerDY)) / det;
                weight1 = ((cornerDY - cornerCY) * (px - cornerDX) + (cornerCX - cornerDX) * (py - cornerDY)) / det;
                weight2 = 1 - weight0 - weight1;

                if (0 <= weight0 && 0 <= weight1 && 0 <= weight2)
                {
                    nind0 = x1;
                    nind3 = y0;
                    nind1 = x0;
                    nind4 = y1;
                    nind2 = x1;
                    nind5 = y1;
                    return;
                }
                nind0 = -1;
                nind3 = -1;
                nind1 = -1;
                nind4 = -1;
                nind2 = -1;
                nind5 = -1;
            }

            internal static bool CheckIfChartNodeTransposedQuaternion(ChartNode node)
            {
                return node != null && node.m_bSetTransposedQuaternion;
            }

            internal static float GetWidthOfLabelRotated(string text, ILabelOwner parentForLabelLayouting, double rotation, LightningChart.MeasureLabelDelegate measureLabelMethod)
            {
                ElvaRo.RenderingDefinitions.RectangleRD sizeO = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                if (measureLabelMethod != null)
                    sizeO = measureLabelMethod(text, parentForLabelLayouting);

                float rotationDis = sizeO.Height; //vertical segment
                float textDis = sizeO.Width; //horizontal segment
                // Rotation is normalised to 0..360. The extent is then folded into a 0..90 angle,
                // swapping width and height for the second and fourth quadrants.
                double rotationRanage = rotation % 360;

                if (rotationRanage < 0)
                    rotationRanage += 360;
                if (rotationRanage > 90)
                {
                    if (rotationRanage <= 180)
                    {
                            float temp = rotationDis;
                            rotationDis = textDis;
                            textDis = temp;
                            rotationRanage -= 90;
                    }
                    else if (rotationRanage <= 270)
                            rotationRanage -= 180;
                    else
                    {
                        float temp = rotationDis;
                        rotationDis = textDis;
                        textDis = temp;
                        rotationRanage -= 270;
                    }
                }

                rotationRanage = MathRoutines.DegreesAsRadians(rotationRanage);
                double sin = Math.Sin(rotationRanage);
                double cos = Math.Cos(rotationRanage);

                // Horizontal extent of a rotated box is w·cos + h·sin. With w = 100, h = 20 and
                // 30°, this gives 86.6 + 10 = 96.6, rounded up to 97.
                return (float)Math.Ceiling(textDis * cos + rotationDis * sin);
            }

            /// <summary>
            /// Options that select which information is gathered.
            /// </summary>
            [Flags]
            public enum GatherDataOptions : int
            {
                None = 0,
                GetSystemInfo = 1,
                GetChartInfo = 2,
                GetProcessInfo = 4,
                GetDxDiagInfo = 8,
                GetHotfixInfo = 16,
                All = 31,
            }
		}
		#endregion
	}
