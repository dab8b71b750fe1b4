/*
 * Reads, scales and saves regions of georeferenced raster images through one abstract _GeoImage
 * contract, with one back end each for the SidImage and ECWImage readers. GeoImage is the public
 * entry point. Its LoadFile asks Module1.CreateGeoImageFile to pick a back end from the file name,
 * then forwards the load to it, and every later GeoImage call goes to that instance held in
 * m_Image. The two subclasses pass each call straight to their reader, except that the ECW one
 * answers password, lock and level queries with fixed values. LoadFile has to be called first;
 * until it finds a handler, GeoImage methods return null, 0 or false.
 */
using System.Drawing;
using System.Drawing.Imaging;

using MapSuiteMrSids;
using MapSuiteECW;

namespace MapSuiteGeoRaster
{
    #region _GeoImage
    //
    // interface of GeoImage
    //
    abstract class _GeoImage
    {
        /// <summary>
        /// Returns the region given by cx, cy, width and height as a Bitmap; both subclasses pass
        /// the arguments unchanged to their reader, so range checks and null results come from that
        /// reader.
        /// </summary>
        public abstract Bitmap GetBitmap(
            int cx, int cy, int width, int height);

        /// <summary>
        /// Takes the same region arguments as GetBitmap and also hands filename to the reader,
        /// while still returning the Bitmap to the caller.
        /// </summary>
        public abstract Bitmap SaveBitmap(
            string filename, 
            int cx, int cy, int width, int height);

        /// <summary>
        /// Reads the width by height region and asks the reader to deliver it at destWidth by
        /// destHeight pixels.
        /// </summary>
        public abstract Bitmap GetScaledBitmap(
            int cx, int cy, int width, int height,
            int destWidth, int destHeight);

        /// <summary>
        /// Scaled counterpart of SaveBitmap: the reader gets filename, the region and the target
        /// size, and the Bitmap comes back to the caller.
        /// </summary>
        public abstract Bitmap SaveScaledBitmap(
            string filename,
            int cx, int cy, int width, int height,
            int destWidth, int destHeight);

        /// <summary>
        /// Opens the file in the back end; GeoImage creates a fresh instance for each file, so it
        /// never calls this twice on one object.
        /// </summary>
        public abstract bool LoadFile(
            string filename);

        /// <summary>
        /// SetPassword and IsLocked are answered by the MrSID reader; the ECW subclass returns
        /// false for both without asking its reader.
        /// </summary>
        public abstract bool SetPassword(
            string pwd);

        public abstract bool IsLocked();

        public abstract int GetWidth();

        public abstract int GetHeight();

        /// <summary>
        /// Returns the reader's array as it is; the GeoImage wrapper returns null instead when
        /// nothing is loaded.
        /// </summary>
        public abstract float[] GetWorldFile();

        /// <summary>
        /// The ECW subclass returns 1 here for every file.
        /// </summary>
        public abstract int GetMaxLevel();

        public abstract bool IsFileLoaded();

        public abstract bool HasWorldInfo();

        /// <summary>
        /// These six getters fill the ref argument through the reader and return the reader's bool
        /// result unchanged.
        /// </summary>
        public abstract bool GetXResolution(ref double XResolution);

        public abstract bool GetYResolution(ref double YResolution);

        public abstract bool GetXU(ref double XU);

        public abstract bool GetYU(ref double YU);

        public abstract bool GetXRotate(ref double xRotation);

        public abstract bool GetYRotate(ref double yRotation);
    }
    #endregion
    #region GeoImage
    //
    // All GeoImage Instance Interface
    //
    public class GeoImage
    {
        /// <summary>
        /// Back end chosen by the last LoadFile call; it is null before any load or after a file
        /// name with an unrecognized extension, and every method in this class checks for that.
        /// </summary>
        private _GeoImage m_Image;

        public GeoImage()
        {
            m_Image = null;
        }

        /// <summary>
        /// Returns null when no back end exists, otherwise whatever the back end returns, which may
        /// also be null.
        /// </summary>
        public Bitmap GetBitmap(
            int cx, int cy, int width, int height)
        {
            Bitmap bm = null;

            if (m_Image != null)
            {
                bm = m_Image.GetBitmap(cx, cy, width, height);
            }
            return bm;
        }

        /// <summary>
        /// Same null guard as GetBitmap; with no back end, nothing is passed on and null comes
        /// back.
        /// </summary>
        public Bitmap SaveBitmap(
            string filename,
            int cx, int cy, int width, int height)
        {
            Bitmap bm = null;

            if (m_Image != null)
            {
                bm = m_Image.SaveBitmap(filename,
                    cx, cy, width, height);
            }
            return bm;
        }

        /// <summary>
        /// With no back end this returns null; otherwise both the source region and the destination
        /// size go to the back end unchanged.
        /// </summary>
        public Bitmap GetScaledBitmap(
            int cx, int cy, int width, int height,
            int destWidth, int destHeight)
        {
            Bitmap bm = null;

            if (m_Image != null)
            {
                bm = m_Image.GetScaledBitmap(
                    cx, cy, width, height,
                    destWidth, destHeight);
            }
            return bm;
        }

        /// <summary>
        /// Combines the saving and scaling paths; the null guard works as in the other bitmap
        /// methods.
        /// </summary>
        public Bitmap SaveScaledBitmap(
            string filename,
            int cx, int cy, int width, int height,
            int destWidth, int destHeight)
        {
            Bitmap bm = null;

            if (m_Image != null)
            {
                bm = m_Image.SaveScaledBitmap(filename,
                    cx, cy, width, height,
                    destWidth, destHeight);
            }
            return bm;
        }

        /// <summary>
        /// Replaces m_Image before loading, so any image opened earlier is dropped even when this
        /// call fails; for example LoadFile("a.sid") followed by LoadFile("b.txt") leaves m_Image
        /// null, and GetWidth then returns 0.
        /// </summary>
        public bool LoadFile(string filename)
        {
            bool ret = false;

            // Chooses the back end from the extension alone; the file itself is not opened here.
            m_Image = Module1.CreateGeoImageFile(filename);
            if (m_Image != null)
            {
                // The result reports only whether the back end's load succeeded; m_Image stays set
                // even when this returns false.
                ret = m_Image.LoadFile(filename);
            }
            return ret;
        }

        /// <summary>
        /// 0 also stands for "nothing loaded", so by this value alone a caller cannot tell that
        /// case from a zero width reported by the back end.
        /// </summary>
        public int GetWidth()
        {
            int ret = 0;

            if (m_Image != null)
            {
                ret = m_Image.GetWidth();
            }
            return ret;
        }

        /// <summary>
        /// Same rule as GetWidth: 0 when no back end exists.
        /// </summary>
        public int GetHeight()
        {
            int ret = 0;

            if (m_Image != null)
            {
                ret = m_Image.GetHeight();
            }
            return ret;
        }

        /// <summary>
        /// False when no back end exists, otherwise the back end's own answer.
        /// </summary>
        public bool IsFileLoaded()
        {
            bool ret = false;

            if(m_Image != null)
            {
                ret = m_Image.IsFileLoaded();
            }
            return ret;
        }

        /// <summary>
        /// Null when no back end exists; otherwise the back end's array is returned as it is.
        /// </summary>
        public float[] GetWorldFile()
        {
            float[] worldFile = null;

            if(m_Image != null)
            {
                worldFile = m_Image.GetWorldFile();
            }
            return worldFile;
        }
    }
    #endregion

    #region GeoImageMrSids
    //
    // MrSids GeoImage Instance
    //
    class GeoImageMrSids : _GeoImage
    {
        /// <summary>
        /// One SidImage per wrapper, created in the constructor so that every override can call it
        /// without a null check.
        /// </summary>
        private SidImage m_Sid;

        public GeoImageMrSids()
        {
            m_Sid = new SidImage();
        }

        /// <summary>
        /// Each override in this class is a one-line forward, so results, null bitmaps and failures
        /// are exactly those of SidImage.
        /// </summary>
        public override Bitmap GetBitmap(
            int cx, int cy, int width, int height)
        {
            System.Drawing.Bitmap bm = m_Sid.GetBitmap(
                cx, cy, width, height);

            return bm;
        }

        public override Bitmap SaveBitmap(
            string filename,
            int cx, int cy, int width, int height)
        {
            System.Drawing.Bitmap bm = m_Sid.SaveBitmap(
                filename, cx, cy, width, height);

            return bm;
        }

        public override Bitmap GetScaledBitmap(
            int cx, int cy, int width, int height,
            int destWidth, int destHeight)
        {
            System.Drawing.Bitmap bm = m_Sid.GetScaledBitmap(
                cx, cy, width, height,
                destWidth, destHeight);

            return bm;
        }

        public override Bitmap SaveScaledBitmap(
            string filename,
            int cx, int cy, int width, int height,
            int destWidth, int destHeight)
        {
            System.Drawing.Bitmap bm = m_Sid.SaveScaledBitmap(
                filename, cx, cy, width, height,
                destWidth, destHeight);

            return bm;
        }

        /// <summary>
        /// LoadFile is only called through GeoImage after this object has been created for a name
        /// ending in .sid.
        /// </summary>
        public override bool LoadFile(string filename)
        {
            bool ret = m_Sid.LoadFile(filename);

           return ret;
        }

        /// <summary>
        /// Password handling is left entirely to SidImage, and its result is returned unchanged.
        /// </summary>
        public override bool SetPassword(string pwd)
        {
            bool ret = m_Sid.SetPassword(pwd);

            return ret;
        }

        public override bool IsLocked()
        {
            bool ret = m_Sid.IsLocked();

            return ret;
        }

        public override int GetWidth()
        {
            int ret = m_Sid.GetWidth();

            return ret;
        }

        public override int GetHeight()
        {
            int ret = m_Sid.GetHeight();

            return ret;
        }

        public override float[] GetWorldFile()
        {
            float[] worldFile = m_Sid.GetWorldFile();

            return worldFile;
        }

        /// <summary>
        /// Level count comes from SidImage, unlike the ECW class, which returns a fixed value.
        /// </summary>
        public override int GetMaxLevel()
        {
            int ret = m_Sid.GetMaxLevel();

            return ret;
        }

        public override bool IsFileLoaded()
        {
            bool ret = m_Sid.IsFileLoaded();

            return ret;
        }

        public override bool HasWorldInfo()
        {
            bool ret = m_Sid.HasWorldInfo();

            return ret;
        }

        public override bool GetXResolution(ref double XResolution)
        {
            bool ret = m_Sid.GetXResolution(ref XResolution);

            return ret;
        }

        public override bool GetYResolution(ref double YResolution)
        {
            bool ret = m_Sid.GetYResolution(ref YResolution);

            return ret;
        }

        public override bool GetXU(ref double XU)
        {
            bool ret = m_Sid.GetXU(ref XU);

            return ret;
        }

        public override bool GetYU(ref double YU)
        {
            bool ret = m_Sid.GetYU(ref YU);

            return ret;
        }

        public override bool GetXRotate(ref double xRotation)
        {
            bool ret = m_Sid.GetXRotate(ref xRotation);

            return ret;
        }

        public override bool GetYRotate(ref double yRotation)
        { 
            return m_Sid.GetYRotate(ref yRotation);
        }
    }
    #endregion

    #region GeoImageECW
    //
    // ECW GeoImage Instance
    //
    class GeoImageECW : _GeoImage
    {
        /// <summary>
        /// Set in the constructor, so it is non-null for the object's lifetime.
        /// </summary>
        private ECWImage m_ECW;

        //
        // constructor
        public GeoImageECW()
        {
            m_ECW = new ECWImage();
        }

        /// <summary>
        /// The bitmap methods forward the same arguments to ECWImage and return its Bitmap
        /// unchanged.
        /// </summary>
        public override Bitmap GetBitmap(
            int cx, int cy, int width, int height)
        {
            System.Drawing.Bitmap bm = m_ECW.GetBitmap(
                cx, cy, width, height);

            return bm;
        }

        public override Bitmap SaveBitmap(
            string filename,
            int cx, int cy, int width, int height)
        {
            System.Drawing.Bitmap bm = m_ECW.SaveBitmap(
                filename, cx, cy, width, height);

            return bm;
        }

        public override Bitmap GetScaledBitmap(
            int cx, int cy, int width, int height,
            int destWidth, int destHeight)
        {
            System.Drawing.Bitmap bm = m_ECW.GetScaledBitmap(
                cx, cy, width, height,
                destWidth, destHeight);

            return bm;
        }

        public override Bitmap SaveScaledBitmap(
            string filename,
            int cx, int cy, int width, int height,
            int destWidth, int destHeight)
        {
            System.Drawing.Bitmap bm = m_ECW.SaveScaledBitmap(
                filename, cx, cy, width, height,
                destWidth, destHeight);

            return bm;
        }

        /// <summary>
        /// Module1 also routes .jp2 and .j2k names to this class, so ECWImage receives those files
        /// here as well.
        /// </summary>
        public override bool LoadFile(string filename)
        {
            bool ret = m_ECW.LoadFile(filename);

           return ret;
        }

        /// <summary>
        /// Always returns false and ignores pwd; the reader is not consulted.
        /// </summary>
        public override bool SetPassword(string pwd)
        {
            bool ret = false;

            // ECW no password

            return ret;
        }

        /// <summary>
        /// Always false, so ECW images never report themselves as locked.
        /// </summary>
        public override bool IsLocked()
        {
            bool ret = false;

            // ECW no password

            return ret;
        }

        public override int GetWidth()
        {
            int ret = m_ECW.GetWidth();

            return ret;
        }

        public override int GetHeight()
        {
            int ret = m_ECW.GetHeight();

            return ret;
        }

        /// <summary>
        /// Returns the reader's array when m_ECW is set and null otherwise.
        /// </summary>
        public override float[] GetWorldFile()
        {
            float[] worldFile = null;

            if (m_ECW != null)
            {
                worldFile = m_ECW.GetWorldFile();
                return worldFile;
            }

            return null;
        }

        /// <summary>
        /// Returns 1 for every file without asking ECWImage.
        /// </summary>
        public override int GetMaxLevel()
        {
            int ret = 1;

            // ECW no possible

            return ret;
        }

        public override bool IsFileLoaded()
        {
            bool ret = m_ECW.IsFileLoaded();

            return ret;
        }

        public override bool HasWorldInfo()
        {
            bool ret = m_ECW.HasWorldInfo();

            return ret;
        }

        /// <summary>
        /// The resolution, XU/YU and rotation getters forward the ref argument to ECWImage and
        /// return its bool result.
        /// </summary>
        public override bool GetXResolution(ref double XResolution)
        {
            bool ret;

            ret = m_ECW.GetXResolution(ref XResolution);

            return ret;
        }

        public override bool GetYResolution(ref double YResolution)
        {
            bool ret;

            ret = m_ECW.GetYResolution(ref YResolution);

            return ret;
        }

        public override bool GetXU(ref double XU)
        {
            bool ret;

            ret = m_ECW.GetXU(ref XU);
           
            return ret;
        }

        public override bool GetYU(ref double YU)
        {
            bool ret;

            ret = m_ECW.GetYU(ref YU);
           
            return ret;
        }

        public override bool GetXRotate(ref double xRotation)
        {
            bool ret;

            ret = m_ECW.GetXRotate(ref xRotation);
           
            return ret;
        }

        public override bool GetYRotate(ref double yRotation)
        {
            bool ret;

            ret = m_ECW.GetYRotate(ref yRotation);
           
            return ret;
        }
    }
    #endregion
}
