// Part of the stand-ins for the MrSID and ECW SDKs: the few GDAL calls (Debian's libgdal32) that
// do their decoding. GDAL decodes JPEG 2000 and reads PNG, BMP and GeoTIFF content under any
// extension, with a world file beside it; it has no MrSID or ECW driver.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

internal static class Gdal
{
	private const string Lib = "libgdal.so.32";

	[DllImport(Lib)] private static extern void GDALAllRegister();
	[DllImport(Lib)] private static extern IntPtr GDALOpen(string filename, int access);
	[DllImport(Lib)] internal static extern void GDALClose(IntPtr dataset);
	[DllImport(Lib)] internal static extern int GDALGetRasterXSize(IntPtr dataset);
	[DllImport(Lib)] internal static extern int GDALGetRasterYSize(IntPtr dataset);
	[DllImport(Lib)] private static extern int GDALGetGeoTransform(IntPtr dataset, double[] transform);
	[DllImport(Lib)] private static extern int GDALGetRasterCount(IntPtr dataset);
	[DllImport(Lib)] private static extern IntPtr GDALGetRasterBand(IntPtr dataset, int band);
	[DllImport(Lib)] private static extern int GDALRasterIO(IntPtr band, int rwFlag,
		int x, int y, int width, int height, IntPtr buffer, int bufWidth, int bufHeight,
		int bufType, int pixelSpace, int lineSpace);

	/// <summary>
	/// Opens the file read-only; IntPtr.Zero when GDAL can't read it.
	/// </summary>
	internal static IntPtr Open(string filename)
	{
		GDALAllRegister();
		return GDALOpen(filename, 0);
	}

	/// <summary>
	/// GDAL's six-term geotransform; false when the file has no georeferencing.
	/// </summary>
	internal static bool GetGeoTransform(IntPtr dataset, double[] transform)
	{
		return GDALGetGeoTransform(dataset, transform) == 0;
	}

	/// <summary>
	/// Reads the full-resolution region into the whole of a 24-bit bitmap (BGR in memory),
	/// resampled to its size. Bands 3, 2, 1 fill blue, green, red; one or two bands give grey.
	/// </summary>
	internal static bool Read(IntPtr dataset, int x, int y, int width, int height, Bitmap buffer)
	{
		BitmapData data = buffer.LockBits(new Rectangle(0, 0, buffer.Width, buffer.Height),
			ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
		int bands = GDALGetRasterCount(dataset);
		int err = 0;
		for (int i = 0; i < 3; i++)
			err |= GDALRasterIO(GDALGetRasterBand(dataset, bands >= 3 ? 3 - i : 1), 0,
				x, y, width, height, data.Scan0 + i, data.Width, data.Height, 1, 3, data.Stride);
		buffer.UnlockBits(data);
		return err == 0;
	}
}
