// Stand-in for LizardTech's MrSID SDK and for the C runtime calls (@new, strcpy_s, delete) that
// the MrSID reader makes. It decodes nothing itself and hands the work to GDAL (Gdal.cs), so PNG,
// BMP, GeoTIFF and JPEG 2000 content opens under a .sid name, with an .sdw world file beside it;
// a real MrSID file does not open here.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using LizardTech;

namespace LizardTech
{
	public struct LTIGeoCoord
	{
		public double TLX, TLY, BRX, BRY, CellSizeX, CellSizeY;
		public bool HasGeo;
	}

	// The image comes first in the stage, so an LTIImageStage* can be read as an LTIImage*.
	public struct LTIImage
	{
		public IntPtr Dataset;
		public LTIGeoCoord Geo;
	}

	public struct LTIImageStage
	{
		public LTIImage Image;
	}
}

namespace MapSuiteMrSids
{
	internal static unsafe class Module1
	{
		internal static void* @new(uint size)
		{
			return Marshal.AllocHGlobal((int)size).ToPointer();
		}

		internal static void delete(void* p)
		{
			Marshal.FreeHGlobal((IntPtr)p);
		}

		/// <summary>
		/// Copies src with its terminating zero; 34 (ERANGE) and an empty dest when it doesn't fit.
		/// </summary>
		internal static int strcpy_s(sbyte* dest, uint size, sbyte* src)
		{
			for (uint i = 0; i < size; i++)
				if ((dest[i] = src[i]) == 0)
					return 0;
			if (size > 0)
				dest[0] = 0;
			return 34;
		}

		/// <summary>
		/// Null when the file can't be opened. Without georeferencing all of the geo values are 0.
		/// </summary>
		internal static LTIImageStage* openImage(sbyte* filename)
		{
			IntPtr dataset = Gdal.Open(new string(filename));
			if (dataset == IntPtr.Zero)
				return null;
			LTIImageStage* stage = (LTIImageStage*)@new((uint)sizeof(LTIImageStage));
			stage->Image.Dataset = dataset;
			LTIGeoCoord* geo = &stage->Image.Geo;
			double[] gt = new double[6];
			geo->HasGeo = Gdal.GetGeoTransform(dataset, gt);
			if (!geo->HasGeo)
				gt = new double[6];
			geo->TLX = gt[0];
			geo->TLY = gt[3];
			geo->BRX = gt[0] + Gdal.GDALGetRasterXSize(dataset) * gt[1];
			geo->BRY = gt[3] + Gdal.GDALGetRasterYSize(dataset) * gt[5];
			geo->CellSizeX = gt[1];
			geo->CellSizeY = gt[5];
			return stage;
		}

		/// <summary>
		/// Decodes the scene (x, y, w, h), given at magnification mag, into the w x h buffer.
		/// </summary>
		internal static bool readScene(LTIImageStage* stage, int x, int y, int w, int h,
			double mag, Bitmap buffer)
		{
			return Gdal.Read(stage->Image.Dataset, (int)(x / mag), (int)(y / mag),
				(int)(w / mag), (int)(h / mag), buffer);
		}

		internal static void releaseImage(LTIImageStage* stage)
		{
			if (stage == null)
				return;
			Gdal.GDALClose(stage->Image.Dataset);
			delete(stage);
		}

		internal static uint getWidth(LTIImage* image)
		{
			return (uint)Gdal.GDALGetRasterXSize(image->Dataset);
		}

		internal static uint getHeight(LTIImage* image)
		{
			return (uint)Gdal.GDALGetRasterYSize(image->Dataset);
		}

		internal static bool hasGeo(LTIImage* image)
		{
			return image->Geo.HasGeo;
		}

		internal static LTIGeoCoord* getGeo(LTIImage* image)
		{
			return &image->Geo;
		}

		internal static double getTLX(LTIGeoCoord* geo) { return geo->TLX; }
		internal static double getTLY(LTIGeoCoord* geo) { return geo->TLY; }
		internal static double getBRX(LTIGeoCoord* geo) { return geo->BRX; }
		internal static double getBRY(LTIGeoCoord* geo) { return geo->BRY; }
		internal static double getCellSizeX(LTIGeoCoord* geo) { return geo->CellSizeX; }
		internal static double getCellSizeY(LTIGeoCoord* geo) { return geo->CellSizeY; }
	}
}
