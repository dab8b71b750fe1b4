/*
 * Maps a file name to a raster type by its extension and builds the matching _GeoImage back end,
 * which GeoImage.LoadFile uses.
 */
using System;

internal class Module1
{
    /// <summary>
    /// Compares lowercase suffixes, so "MAP.SID" gives FILE_MRSID, while a name with none of the
    /// listed suffixes gives FILE_UNKOWN.
    /// </summary>
    internal static FILETYPE GetFileTypeByFilename(string filename)
    {
        string filePath = null;
        FILETYPE ret = FILETYPE.FILE_UNKOWN;
        filePath = filename.ToLower();
        if (filePath.EndsWith(".sid") == true) {
            ret = FILETYPE.FILE_MRSID;
        }
        else if (filePath.EndsWith(".tif") == true || 
                filePath.EndsWith(".tiff") == true) {
            ret = FILETYPE.FILE_TIF;
        }
        else if (filePath.EndsWith(".ecw") == true ||
                filePath.EndsWith(".jp2") == true ||
                filePath.EndsWith(".j2k") == true) {
            ret =  FILETYPE.FILE_ECW;
        }
        return ret;
    }

    internal static MapSuiteGeoRaster._GeoImage CreateGeoImageFile(string filename)
    {
        MapSuiteGeoRaster._GeoImage ret = null;
        // Only the MRSID and ECW types get an instance; FILE_TIF and FILE_UNKOWN reach default, so
        // a .tif name yields null and GeoImage.LoadFile returns false.
        switch (GetFileTypeByFilename(filename)) {
        case FILETYPE.FILE_MRSID:
            ret = new MapSuiteGeoRaster.GeoImageMrSids();
            break;
        case FILETYPE.FILE_ECW:
            ret = new MapSuiteGeoRaster.GeoImageECW();
            break;
        default:
            ret = null;
            break;
        }
        return ret;
    }
}
