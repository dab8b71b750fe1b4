// Stand-in for the ECW SDK, with only what MapSuiteECW.ECWImage calls. It decodes nothing itself
// and hands the work to GDAL (Gdal.cs): JPEG 2000 is decoded for real, and PNG, BMP and GeoTIFF
// content opens under an .ecw name, with an .eww world file beside it; a real ECW file does not.
using System;
using System.Drawing;

namespace ECWSdk
{
	public class ECWFileView
	{
		private IntPtr m_Dataset;

		private ECWFileView(IntPtr dataset)
		{
			m_Dataset = dataset;
		}

		/// <summary>
		/// null when the file can't be opened.
		/// </summary>
		public static ECWFileView Open(string filename)
		{
			IntPtr dataset = Gdal.Open(filename);
			if (dataset == IntPtr.Zero)
				return null;
			return new ECWFileView(dataset);
		}

		public int Width
		{
			get { return Gdal.GDALGetRasterXSize(m_Dataset); }
		}

		public int Height
		{
			get { return Gdal.GDALGetRasterYSize(m_Dataset); }
		}

		/// <summary>
		/// Fills origin X, cell size X, rotation X, origin Y, rotation Y, cell size Y; false when
		/// the file has no georeferencing.
		/// </summary>
		public bool GetGeoTransform(double[] transform)
		{
			return Gdal.GetGeoTransform(m_Dataset, transform);
		}

		/// <summary>
		/// Reads the region (x, y, width, height) at the size of the 24-bit buffer.
		/// </summary>
		public bool Read(int x, int y, int width, int height, Bitmap buffer)
		{
			return Gdal.Read(m_Dataset, x, y, width, height, buffer);
		}

		public void Close()
		{
			Gdal.GDALClose(m_Dataset);
			m_Dataset = IntPtr.Zero;
		}
	}
}
