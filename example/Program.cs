using System;
using MapSuiteGeoRaster;

// Usage: Example.exe RASTER OUTPUT.bmp
// Prints the raster's size and world file, and saves the whole image scaled to at most 256
// pixels wide.
class Program
{
    static int Main(string[] args)
    {
        GeoImage image = new GeoImage();
        if (!image.LoadFile(args[0]))
        {
            Console.WriteLine("Cannot read " + args[0]);
            return 1;
        }
        int width = image.GetWidth();
        int height = image.GetHeight();
        Console.WriteLine("Size: " + width + " x " + height);
        float[] worldFile = image.GetWorldFile();
        Console.WriteLine("World file: " + (worldFile == null ? "none" : string.Join(", ", worldFile)));
        int destWidth = Math.Min(width, 256);
        int destHeight = Math.Max(1, height * destWidth / width);
        image.SaveScaledBitmap(args[1], width / 2, height / 2, width, height, destWidth, destHeight);
        Console.WriteLine("Saved " + destWidth + " x " + destHeight + " to " + args[1]);
        return 0;
    }
}
