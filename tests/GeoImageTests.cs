/*
 * Loads rasters through GeoImage, SidImage and ECWImage and checks sizes, centred and clipped
 * regions, scaled reads, BMP output and world-file corners against one known gradient. Each test
 * builds its files with Make in its own temporary directory, and Dispose deletes that directory.
 * The expected pixels come from Source, so a region can be checked by its top-left offset alone.
 */
using System;
using System.Drawing;
using System.IO;
using MapSuiteECW;
using MapSuiteGeoRaster;
using MapSuiteMrSids;
using Xunit;

// Every file holds the same 16 x 12 gradient: red 16 x, green 20 y, blue 50. As PNG under a .sid
// or .ecw name, or as the lossless gradient.jp2, each read through GDAL by the stand-ins.
public class GeoImageTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test and disposes it afterwards, so the GUID gives
    /// every test a separate directory.
    /// </summary>
    private readonly string m_Dir = Directory.CreateDirectory(
        Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    public void Dispose()
    {
        Directory.Delete(m_Dir, true);
    }

    private static Color Source(int x, int y)
    {
        // With x from 0 to 15 and y from 0 to 11, red reaches 240 and green reaches 220, so no
        // channel passes 255.
        return Color.FromArgb(x * 16, y * 20, 50);
    }

    private string Make(string ext, bool world)
    {
        string path = Path.Combine(m_Dir, "img." + ext);
        if (ext == "jp2")
            File.Copy("gradient.jp2", path);
        else
            using (Bitmap bm = new Bitmap(16, 12))
            {
                for (int y = 0; y < 12; y++)
                    for (int x = 0; x < 16; x++)
                        bm.SetPixel(x, y, Source(x, y));
                bm.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
        if (world)
            File.WriteAllText(Path.ChangeExtension(path,
                ext.ToLower() == "sid" ? "sdw" : ext.ToLower() == "jp2" ? "j2w" : "eww"),
                "2\n0\n0\n-3\n1000\n5000\n");
        return path;
    }

    private GeoImage Open(string ext, bool world = true)
    {
        GeoImage image = new GeoImage();
        Assert.True(image.LoadFile(Make(ext, world)));
        return image;
    }

    private static void AssertRegion(Bitmap bm, int width, int height, int left, int top)
    {
        Assert.Equal(new Size(width, height), bm.Size);
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                Assert.Equal(Source(left + x, top + y).ToArgb(), bm.GetPixel(x, y).ToArgb());
    }

    // Within a source step of the gradient at every pixel of a half-size image.
    private static void AssertHalf(Bitmap bm)
    {
        Assert.Equal(new Size(8, 6), bm.Size);
        for (int y = 0; y < 6; y++)
            for (int x = 0; x < 8; x++)
            {
                Color c = bm.GetPixel(x, y);
                // An output pixel covers source pixels 2x and 2x+1, so it may sit up to one source
                // step (16 red, 20 green) above Source(2x, 2y), with slack for rounding. Blue is a
                // constant 50 and is not checked.
                Assert.InRange(c.R - Source(2 * x, 2 * y).R, -2, 25);
                Assert.InRange(c.G - Source(2 * x, 2 * y).G, -2, 25);
            }
    }

    [Theory]
    [InlineData("SID")]
    [InlineData("jp2")]
    [InlineData("Ecw")]
    public void LoadsAnyCaseOfExtensionAndGivesSize(string ext)
    {
        GeoImage image = Open(ext);
        Assert.True(image.IsFileLoaded());
        Assert.Equal(16, image.GetWidth());
        Assert.Equal(12, image.GetHeight());
    }

    [Fact]
    public void MissingOrUnsupportedFileDoesNotLoad()
    {
        GeoImage image = Open("sid");
        Assert.False(image.LoadFile(Path.Combine(m_Dir, "none.sid")));
        Assert.False(image.IsFileLoaded());
        Assert.False(image.LoadFile(Path.Combine(m_Dir, "none.jp2")));
        // The test expects a .tif name to be refused, and an unloaded image to give no bitmap.
        Assert.False(image.LoadFile(Make("tif", false)));
        Assert.False(image.IsFileLoaded());
        Assert.Null(image.GetBitmap(8, 6, 4, 4));
    }

    [Theory]
    [InlineData("sid")]
    [InlineData("jp2")]
    public void RegionIsCentredAndClipped(string ext)
    {
        GeoImage image = Open(ext);
        // A centre of (8, 6) minus half of 4 gives left 6 and top 4.
        AssertRegion(image.GetBitmap(8, 6, 4, 4), 4, 4, 6, 4);
        // The left edge is 14 - 4 = 10, clipped at the width 16 to 6 pixels, and the top edge is
        // 6, clipped at the height 12 to 6 rows.
        AssertRegion(image.GetBitmap(14, 10, 8, 8), 6, 6, 10, 6);
        // The left edge 1 - 4 and the top edge 2 - 4 clip to 0, which leaves 5 by 6 pixels.
        AssertRegion(image.GetBitmap(1, 2, 8, 8), 5, 6, 0, 0);
        // The left edge of 28 is past the width 16, so nothing remains.
        Assert.Null(image.GetBitmap(30, 6, 4, 4));
    }

    [Theory]
    [InlineData("sid")]
    [InlineData("jp2")]
    public void ScaledRegionHasDestinationSize(string ext)
    {
        GeoImage image = Open(ext);
        AssertHalf(image.GetScaledBitmap(8, 6, 16, 12, 8, 6));
        // A region far larger than 500 pixels makes the MrSID reader decode below full size.
        AssertHalf(image.GetScaledBitmap(8, 6, 4000, 3000, 8, 6));
        Assert.Null(image.GetScaledBitmap(8, 6, 16, 12, 0, 6));
    }

    [Theory]
    [InlineData("sid")]
    [InlineData("jp2")]
    public void SavedBitmapsReadBackAsBmp(string ext)
    {
        GeoImage image = Open(ext);
        string file = Path.Combine(m_Dir, "out.bmp");
        Bitmap bm = image.SaveBitmap(file, 8, 6, 4, 4);
        // A BMP file starts with the two characters BM.
        Assert.Equal("BM", File.ReadAllText(file).Substring(0, 2));
        using (Bitmap back = new Bitmap(file))
            AssertRegion(back, 4, 4, 6, 4);
        AssertRegion(bm, 4, 4, 6, 4);
        image.SaveScaledBitmap(file, 8, 6, 16, 12, 8, 6);
        using (Bitmap back = new Bitmap(file))
            AssertHalf(back);
    }

    /// <summary>
    /// The corner is 1000 - 1 = 999 and 5000 + 1.5 = 5001.5. Adding 16 × 2 gives 1031, and adding
    /// 12 × -3 gives 4965.5.
    /// </summary>
    [Theory]
    [InlineData("sid")]
    [InlineData("jp2")]
    [InlineData("ecw")]
    public void WorldFileGivesCornersAndCellSizes(string ext)
    {
        // The world file names the centre of the top-left pixel; the corner is half a cell off.
        Assert.Equal(new float[] { 999, 5001.5f, 1031, 4965.5f, 2, -3 }, Open(ext).GetWorldFile());
    }

    [Fact]
    public void WithoutWorldFileMrSidThrowsAndEcwGivesNull()
    {
        Exception e = Assert.Throws<Exception>(() => Open("sid", false).GetWorldFile());
        Assert.Equal("Get World File Error!", e.Message);
        Assert.Null(Open("jp2", false).GetWorldFile());
    }

    [Fact]
    public void ReadersReportGeoreferencingAndRelease()
    {
        SidImage sid = new SidImage();
        Assert.True(sid.LoadFile(Make("sid", true)));
        Assert.True(sid.HasWorldInfo());
        sid.Dispose();
        Assert.False(sid.IsFileLoaded());

        ECWImage ecw = new ECWImage();
        Assert.True(ecw.LoadFile(Make("ecw", true)));
        // rot starts at 1, so reading 0 shows that GetXRotate wrote it.
        double xu = 0, yres = 0, rot = 1;
        Assert.True(ecw.HasWorldInfo() && ecw.GetXU(ref xu) && ecw.GetYResolution(ref yres)
            && ecw.GetXRotate(ref rot));
        Assert.Equal(new double[] { 999, -3, 0 }, new[] { xu, yres, rot });
        // LoadFile closes the earlier file before it opens the jp2, which has no world file.
        Assert.True(ecw.LoadFile(Make("jp2", false)));
        Assert.False(ecw.HasWorldInfo() || ecw.GetYU(ref xu));
    }
}
