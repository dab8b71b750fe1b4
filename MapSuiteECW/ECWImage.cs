using System;
using ECWSdk;

namespace MapSuiteECW
{
	public class ECWImage
	{
	private ECWFileView m_ECWFile;
	public ECWImage()
	{
		m_ECWFile = null;
	}
	/// <summary>
	/// Closes any earlier file, then opens this one; false when it can't be opened.
	/// </summary>
	public bool LoadFile(string filename)
	{
		if (m_ECWFile != null)
			m_ECWFile.Close();
		m_ECWFile = ECWFileView.Open(filename);
		return m_ECWFile != null;
	}
	public bool IsFileLoaded()
	{
		return m_ECWFile != null;
	}
	public int GetWidth()
	{
		int width = 0;
		if (m_ECWFile != null)
			width = m_ECWFile.Width;
		return width;
	}
	public int GetHeight()
	{
		int height = 0;
		if (m_ECWFile != null)
			height = m_ECWFile.Height;
		return height;
	}
	/// <summary>
	/// The region around (cx, cy), clipped to the image, at full size.
	/// </summary>
	public System.Drawing.Bitmap GetBitmap(int cx, int cy, int width, int height)
	{
		return GetRegion(cx, cy, width, height, 0, 0);
	}
	public System.Drawing.Bitmap SaveBitmap(string filename, int cx, int cy, int width, int height)
	{
		System.Drawing.Bitmap pOrigBitmap = GetBitmap(cx, cy, width, height);
		if (pOrigBitmap != null)
			pOrigBitmap.Save(filename, System.Drawing.Imaging.ImageFormat.Bmp);
		return pOrigBitmap;
	}
	/// <summary>
	/// The clipped region decoded straight at destWidth by destHeight; null on any zero size.
	/// </summary>
	public System.Drawing.Bitmap GetScaledBitmap(int cx, int cy, int width, int height, int destWidth, int destHeight)
	{
		if (width == 0 || height == 0 || destWidth == 0 || destHeight == 0)
			return null;
		return GetRegion(cx, cy, width, height, destWidth, destHeight);
	}
	public System.Drawing.Bitmap SaveScaledBitmap(string filename, int cx, int cy, int width, int height, int destWidth, int destHeight)
	{
		System.Drawing.Bitmap pScaleBitmap = GetScaledBitmap(cx, cy, width, height, destWidth, destHeight);
		if (pScaleBitmap != null)
			pScaleBitmap.Save(filename, System.Drawing.Imaging.ImageFormat.Bmp);
		return pScaleBitmap;
	}
	/// <summary>
	/// TLX, TLY, BRX, BRY, cell size X, cell size Y; null when the file has no georeferencing.
	/// </summary>
	public float[] GetWorldFile()
	{
		double[] gt = GetGeoTransform();
		if (gt == null)
			return null;
		float[] pWLF = new float[6];
		pWLF[0] = (float)gt[0];
		pWLF[1] = (float)gt[3];
		pWLF[2] = (float)(gt[0] + GetWidth() * gt[1]);
		pWLF[3] = (float)(gt[3] + GetHeight() * gt[5]);
		pWLF[4] = (float)gt[1];
		pWLF[5] = (float)gt[5];
		return pWLF;
	}
	public bool HasWorldInfo()
	{
		return GetGeoTransform() != null;
	}
	public bool GetXResolution(ref double XResolution)
	{
		return GetGeoValue(1, ref XResolution);
	}
	public bool GetYResolution(ref double YResolution)
	{
		return GetGeoValue(5, ref YResolution);
	}
	public bool GetXU(ref double XU)
	{
		return GetGeoValue(0, ref XU);
	}
	public bool GetYU(ref double YU)
	{
		return GetGeoValue(3, ref YU);
	}
	public bool GetXRotate(ref double xRotation)
	{
		return GetGeoValue(2, ref xRotation);
	}
	public bool GetYRotate(ref double yRotation)
	{
		return GetGeoValue(4, ref yRotation);
	}
	private double[] GetGeoTransform()
	{
		double[] gt = new double[6];
		if (m_ECWFile == null || !m_ECWFile.GetGeoTransform(gt))
			return null;
		return gt;
	}
	private bool GetGeoValue(int index, ref double value)
	{
		double[] gt = GetGeoTransform();
		if (gt != null)
			value = gt[index];
		return gt != null;
	}
	/// <summary>
	/// (cx, cy) is the centre; the region is clipped to the image and decoded at destWidth by
	/// destHeight, or at its clipped size when they are 0.
	/// </summary>
	private System.Drawing.Bitmap GetRegion(int cx, int cy, int width, int height, int destWidth, int destHeight)
	{
		if (m_ECWFile == null)
			return null;
		int x = Math.Max(cx - width / 2, 0);
		int y = Math.Max(cy - height / 2, 0);
		width = Math.Min(cx - width / 2 + width, GetWidth()) - x;
		height = Math.Min(cy - height / 2 + height, GetHeight()) - y;
		if (width <= 0 || height <= 0)
			return null;
		System.Drawing.Bitmap pBitmap = new System.Drawing.Bitmap(destWidth > 0 ? destWidth : width,
			destHeight > 0 ? destHeight : height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
		if (!m_ECWFile.Read(x, y, width, height, pBitmap))
			return null;
		return pBitmap;
	}
	}
}
