/*
 * Wraps one native image handle in m_SidFile and exposes the image's size, its georeferencing and
 * decoded regions as System.Drawing bitmaps. Until LoadFile succeeds, the queries return zeros,
 * false or null. Region requests go through the private GetBitmap, where NormalizeParameter turns
 * a centre point and size into a clipped, magnified rectangle for Module1.readScene.
 * GetScaledBitmap first derives a level from the sizes, then resizes the result.
 */
using System;
using LizardTech;

namespace MapSuiteMrSids
{
	public partial class SidImage:IDisposable
	{
	/// <summary>
	/// Null whenever no image is open; the size, georeferencing and region queries check it before
	/// calling into Module1.
	/// </summary>
	private unsafe LTIImageStage* m_SidFile;
	public unsafe SidImage()
	{
		m_SidFile = null;
	}
	/// <summary>
	/// Releases any earlier image, then opens the file; false when it can't be opened. A null
	/// filename throws and keeps the earlier image.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public unsafe bool LoadFile(string filename)
	{
		if (!TestLoad())
			return false;
		// The ANSI copy is built before the old image is released, and the using block frees it
		// once openImage returns.
		using (MyString name = new MyString(filename))
		{
			Module1.releaseImage(m_SidFile);
			m_SidFile = Module1.openImage(name.GetAnsiCharArray());
		}
		return m_SidFile != null;
	}
	/// <summary>
	/// Decodes the region around (cx, cy), clipped to the image, at the magnification that
	/// NormalizeParameter makes of level. null when nothing is loaded or the region is empty.
	/// </summary>
	private unsafe System.Drawing.Bitmap GetBitmap(int cx, int cy, int width, int height, int level)
	{
		if (m_SidFile == null)
			return null;
		double mag = level;
		NormalizeParameter(ref cx, ref cy, ref width, ref height, ref mag);
		if (width <= 0 || height <= 0)
			return null;
		// Width and height here are already multiplied by the magnification from
		// NormalizeParameter.
		System.Drawing.Bitmap pBitmap = new System.Drawing.Bitmap(width, height,
			System.Drawing.Imaging.PixelFormat.Format24bppRgb);
		if (!Module1.readScene(m_SidFile, cx, cy, width, height, mag, pBitmap))
			return null;
		return pBitmap;
	}
	public System.Drawing.Bitmap GetBitmap(int cx, int cy,int width,int height)
	{
		return GetBitmap(cx, cy, width, height, 1);
	}
	/// <summary>
	/// Writes the region as BMP whatever the extension of filename, then returns the bitmap, which
	/// the caller must dispose; null means nothing was saved.
	/// </summary>
	public System.Drawing.Bitmap SaveBitmap( string filename ,int cx,int cy,int width, int height)
		{
		  System.Drawing.Bitmap pOrigBitmap = GetBitmap(cx,cy,width,height,1);
			   if (pOrigBitmap != null)
				pOrigBitmap.Save(filename,System.Drawing.Imaging.ImageFormat.Bmp);	 
			   return pOrigBitmap;
	}
	public System.Drawing.Bitmap GetScaledBitmap(int cx, int cy,int width,int height, int destWidth,int destHeight)
	{
		// Zero sizes are rejected here because width and height become divisors below.
		if (width == 0 || height == 0 || destWidth == 0 || destHeight == 0)
			return null;
		System.Drawing.Bitmap pOrigBitmap;
		int maxWidth, maxHeight;
		// Each side is the larger of source and destination size, capped at 500, so the level is
		// chosen for at most 500 pixels per side.
		if(width < destWidth)
			maxWidth = destWidth;
		else
			maxWidth = width;
		if(height < destHeight)
			maxHeight = destHeight;
		else
			maxHeight = height;

		double fscaleWidth, fscaleHeight, fscaleMax;

		int cappedWidth,cappedHeight;
		if (maxWidth < 500)
		cappedWidth = maxWidth;
		else
		cappedWidth = 500;
		if(maxHeight < 500)
			cappedHeight = maxHeight;
		else
			cappedHeight = 500;
		// Example: a 100 by 100 region inside the image with a 400 by 400 destination gives
		// fscaleMax 4. GetLevel then returns 3, and NormalizeParameter decodes 400 by 400 at
		// magnification 4.
		fscaleWidth = (double)cappedWidth / (double)width;
		fscaleHeight = (double)cappedHeight / (double)height;
		if (fscaleWidth > fscaleHeight)
			fscaleMax = fscaleWidth;
		else
			fscaleMax = fscaleHeight;
		int level = GetLevel(fscaleMax);

		pOrigBitmap = GetBitmap(cx,cy,width,height,level);
		if(pOrigBitmap == null)
			return pOrigBitmap;
		System.Drawing.Size scaleSz = new System.Drawing.Size(destWidth,destHeight);
		// The resized copy is drawn from the original, so the original may only be disposed
		// afterwards.
		System.Drawing.Bitmap pScaleBitmap = new System.Drawing.Bitmap(pOrigBitmap,scaleSz);
		pOrigBitmap.Dispose();
		GC.Collect();
		return pScaleBitmap;			
	}

	public System.Drawing.Bitmap SaveScaledBitmap(string filename,int cx, int cy,int width,int height, int destWidth,int destHeight)
	{
		System.Drawing.Bitmap pScaleBitmap = GetScaledBitmap(cx,cy,width,height,destWidth,destHeight);
			if (pScaleBitmap != null)
			pScaleBitmap.Save(filename,System.Drawing.Imaging.ImageFormat.Bmp);	  
			
		return pScaleBitmap;
	}
	/// <summary>
	/// Always returns false and ignores pwd.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public bool SetPassword(string pwd)
	{
		return false;
	}
	public unsafe int GetWidth()
	{
		int width = 0;
		LTIImageStage* pImage = m_SidFile;

		if (pImage != null)
			width = (int)Module1.getWidth((LTIImage*)pImage);

		return width;
	}
	public unsafe  int GetHeight()
	{
		int height = 0;
		LTIImageStage* pImage = m_SidFile;
		if (pImage != null)
			height =(int)Module1.getHeight((LTIImage*)pImage);
		return height;
	}
	/// <summary>
	/// Fills six floats: top-left X and Y, bottom-right X and Y, then cell size X and Y, each
	/// narrowed from double. All six stay zero when nothing is open.
	/// </summary>
	public unsafe float[] GetWorldFile()
	{
	float[] pWLF = new float[6];
	pWLF[0] = 0;
	pWLF[1] = 0;
	pWLF[2] = 0;
	pWLF[3] = 0;
	pWLF[4] = 0;
	pWLF[5] = 0;

	LTIGeoCoord* pGeo;
	LTIImageStage* pImage = m_SidFile;
    
		if (pImage != null)
		{            
				pGeo = Module1.getGeo((LTIImage*)pImage);

               double MinX = Module1.getTLX(pGeo);
               double MinY = Module1.getTLY(pGeo);
               
               double MaxX = Module1.getBRX(pGeo);
               double MaxY = Module1.getBRY(pGeo);

               double XResolution = Module1.getCellSizeX(pGeo);
               double YResolution = Module1.getCellSizeY(pGeo);

				pWLF[0] = (float)MinX;
				pWLF[1] = (float)MinY;
				pWLF[2] =(float)  MaxX;
				pWLF[3] = (float)MaxY;
				pWLF[4] = (float)XResolution;
				pWLF[5] = (float)YResolution;

				// Throws only after the array is filled, when top-left X and bottom-right Y are
				// both zero.
				if(MinX == 0 && MaxY == 0)
					throw new Exception("Get World File Error!");

		}
                
                
       
        return pWLF;
	}

	public int GetMaxLevel()
	{
		return 0;
	}
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public unsafe bool IsFileLoaded()
	{
		bool bLoaded = false;
		if(m_SidFile != null)
			bLoaded = true;
		return bLoaded;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public unsafe bool HasWorldInfo()
	{
	LTIImageStage* pImage;
	bool bReturn = false;   
	pImage = m_SidFile;
    if (pImage != null)
	{
		bReturn = Module1.hasGeo((LTIImage*)pImage);
	}
	return bReturn;
	}
	/// <summary>
	/// This getter and the ones through GetYRotate always return false and leave their ref argument
	/// unchanged.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public bool GetXResolution(ref double XResolution)
	{
		return false;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public bool GetYResolution(ref double YResolution)
	{
		return false;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public bool GetXU(ref double XU)
	{
		return false;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public bool GetYU(ref double YU)
	{
             return false;
	}
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public bool GetXRotate(ref double xRotation)
	{
             return false;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public bool GetYRotate(ref double yRotation)
	{
             return false;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public bool IsLocked()
	{
		return false;
	}
	private double GetScale(int level)
	{
		return Math.Pow(2,level);
	}
	/// <summary>
	/// Turns a centre point and size into a top-left rectangle clipped to the full-resolution
	/// image. It then scales position and size by the magnification, which it writes back into
	/// level.
	/// </summary>
	private unsafe  void NormalizeParameter(ref int x, 
		  ref int y, 
			ref int w, ref int h, ref double level)
	{
		int realX = x;
		int realY = y;
		int realWidth = w;
		int realHeight = h;
		int beginx, beginy;
		
		// Positive levels drop by one before the power, so level 1 gives magnification 1 and level
		// 3 gives 4. Zero and negative levels are used as they are, so 0 gives 1 and -1 gives 0.5.
		if(level > 0)
		   level = level - 1;
		double s = Math.Pow(2, level);
		level = s;
		
		// Example: x 100 with width 300 gives beginx -50, so the width shrinks to 250 and x
		// becomes 0. On a 200-pixel-wide image the right edge then cuts it to 200.
		beginx = realX - realWidth / 2;
		x = beginx;
		if(beginx < 0)
		{            
			realWidth = beginx + realWidth;
			x = 0;
		}    

		int imagewidth = 0;
		LTIImageStage* pImage = m_SidFile;
		if (pImage != null)
			imagewidth = (int)Module1.getWidth((LTIImage*)pImage);
		
		int rightwidth = imagewidth - x;
		if(realWidth >= rightwidth)
			realWidth = rightwidth;

		beginy = realY - realHeight / 2;
		y = beginy;
		
		if(beginy < 0)
		{
			realHeight =  beginy + realHeight;
			y = 0;
		}
		
		
		int imageheight = 0;
		if (pImage != null)
			imageheight = (int)Module1.getHeight((LTIImage*)pImage);
		
		
		int downheight = y;
		if(downheight + realHeight >= imageheight)
			realHeight = imageheight - downheight;
		
		
		// Size and origin are multiplied only after clipping, and truncated to int.
		w = (int)(realWidth*s);
		h = (int)(realHeight*s);
		
		x = (int)(x*s);    
		y = (int)(y*s);
	}
	/// <summary>
	/// Returns the rounded-up base-2 logarithm of scale plus one, e.g. scale 3 gives ceil(1.58) + 1
	/// = 3 and scale 0.5 gives 0.
	/// </summary>
	private int GetLevel(double scale)
	{
		double temp, denominator;
		temp = Math.Log10(scale);
		denominator = Math.Log10(2);
				
		
		
		return (int)(Math.Ceiling(temp/denominator) + 1);

	}
	/// <summary>
	/// Always true, so LoadFile never stops at this check.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	private bool TestLoad()
	{
		return true;
	}
	/// <summary>
	/// Nulling the handle after release makes IsFileLoaded false, and the queries then return their
	/// empty results.
	/// </summary>
	protected virtual unsafe void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool disposing)
	{
		if (disposing)
		{
			Module1.releaseImage(m_SidFile);
			m_SidFile = null;
		}
	}
		public void Dispose()
		{
			 
        Dispose(true);
        GC.SuppressFinalize(this);
			
		}
	}
}
