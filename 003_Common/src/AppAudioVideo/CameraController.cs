using gardaLia;
using gardaLia.Devices;
using gardaLia.Engine;
using System;
using System.Linq;

namespace Common.AppAudioVideo
{
	public enum AspectRatios
	{
        CIF,
		Standard,
        SIF,
		Wide,
		Other,
		SixteenByNine = Wide,
		FourByThree = Standard,
	}
	public class CameraInformation
	{
		/// <summary>
		/// Raw formats accepted besides H264; any other format makes IsAttributeSupported return
		/// false.
		/// </summary>
		public static gardaLia.Devices.VideoFormat[] SupportedRawFormats = new gardaLia.Devices.VideoFormat[] { VideoFormat.YUY2, VideoFormat.I420, VideoFormat.HKYV};
        public CameraInformation(Camera camera)
        {
            this.Device = camera;
            this.Name = camera?.Name;
        }
        public Camera Device { get; private set; }
        public String Name { get; private set; }
        public static bool IsAttributeSupported(CameraAttributes attr)
        {
            return IsAttributeSupported(attr, false);
        }
		/// <summary>
		/// With includeAllValues set, the capture-line limit, the 720p pixel cap and the minimum
		/// band frame rate are skipped, but the 15 fps floor and the maximum band frame rate still
		/// apply.
		/// </summary>
		internal static bool IsAttributeSupported(CameraAttributes attr, bool includeAllValues)
		{
            if ((attr.FrameRate < 15) // If the framerate is less than 15, it's not a valid resolution
                || (!includeAllValues && attr.Height > PropertyManager.MaxCaptureLines.Value)) // Models not using dual-tordelor (e350-based machines) should not do 720P and up
                return false;

            // For example 1280x720 gives 921600, exactly the cap, so it passes while 1920x1080 is
            // rejected.
            int pixelCount = (attr.Width * attr.Height);
            if (!includeAllValues && pixelCount > (1280 * 720)) // Max pixel count = 720p (falconcpp case 112360)
                return false;
            if ((!includeAllValues && (attr.FrameRate < CaptureSizeBand.MIN_FRAME_RATE)) || (attr.FrameRate > CaptureSizeBand.MAX_FRAME_RATE))
                return false;

			return attr.VideoFormat == VideoFormat.H264 || SupportedRawFormats.Contains(attr.VideoFormat);
		}
		/// <summary>
		/// Returns null when there is no device or when no attribute is both supported and at least
		/// as wide as the wanted ratio needs.
		/// </summary>
		public CameraCapability GetBestCapability(AspectRatios aspectRatio, bool includeAllValues = false)
		{
			if (Device == null)
			{
				return null;
			}
			// Find the attribute with the highest frame rate, then the highest width, then the width closest to the native width (meaning no cropping or scaling required)
            return
                (from attr in Device.Attributes
                 let minWidth = GetWidthForAspectRatio(aspectRatio, attr.Height) // The minimum width required
                 where attr.Width >= minWidth && IsAttributeSupported(attr, includeAllValues)
                 let ar = GetAspectRatio(attr.Width, attr.Height) // The AR of the native resolution
                 select new { attr, minWidth, ar})
                .Select(e => new CameraCapability()
				{
					AspectRatio = e.ar,
					Height = e.attr.Height,
					FrameRate = e.attr.FrameRate,
                    Width = e.minWidth, // Width adjusted for aspect ratio
                    NativeWidth = e.attr.Width // Native width from camera
                }).OrderByDescending(x => x.FrameRate) // Order by frame rate
                  .ThenByDescending(x => x.Width) // Then by width
                  .ThenBy(x => x.NativeWidth - x.Width) // Then by width closest to the native resolution
                  .FirstOrDefault();
		}
        
		/// <summary>
		/// Returns the width for the given height and aspect ratio.
		/// </summary>
		internal static int GetWidthForAspectRatio(AspectRatios ar, int height)
		{
			const double AR_CIF = 1.2222;
			const double AR_4x3 = 1.3333;
            const double AR_SIF = 1.4667;
			const double AR_16x9 = 1.7778;
			int result;
			switch(ar)
			{
                // For example a height of 480 gives 480 * 1.7778 = 853.34 for Wide, rounded to 853
                // and then masked to 848.
                case AspectRatios.CIF: result = (int)Math.Round(height * AR_CIF); break;
                case AspectRatios.SIF: result = (int)Math.Round(height * AR_SIF); break;
				case AspectRatios.Wide:	result = (int)Math.Round(height * AR_16x9); break;
				default: result = (int)Math.Round(height * AR_4x3); break;
			}
			// Round down to a multiple of 8 - Tordelor cameras like video in multiples of 8
			return result & 0xFFF8;
		}

		/// <summary>
		/// Any ratio that does not round to 1.8, 1.3, 1.2 or 1.5 is Other; for example 1280x720
		/// gives 1.8 and is Wide, and 352x288 gives 1.2 and is CIF.
		/// </summary>
		internal static AspectRatios GetAspectRatio(int width, int height)
		{
			const double AR_CIF = 1.2222;
			const double AR_4x3 = 1.3333;
            const double AR_SIF = 1.4667;
			const double AR_16x9 = 1.7778;

			// Round to 1 decimal point, as we don't care for accuracy finer than that
			var aspectRatio = Math.Round((double)width / height, 1);
			if(Math.Round(AR_16x9, 1) == aspectRatio)
			{
				return AspectRatios.Wide;
			}
			if(Math.Round(AR_4x3, 1) == aspectRatio)
			{
				return AspectRatios.Standard;
			}
			if(Math.Round(AR_CIF, 1) == aspectRatio)
			{
				return AspectRatios.CIF;
			}
            if (Math.Round(AR_SIF, 1) == aspectRatio)
            {
                return AspectRatios.SIF;
            }
			return AspectRatios.Other;
		}

        /// <summary>
        /// Follows the CaptureWidescreen setting each time it is called, so the result changes when
        /// that setting changes; for example 720 gives 1280 when wide and 960 when not.
        /// </summary>
        internal static int GetWidthFromHeight(int height)
        {
            const double AR_4x3 = 1.3333;
            const double AR_16x9 = 1.7778;

            if (PropertyManager.CaptureWidescreen.Value)
            {
                return (int)Math.Round(height * AR_16x9, 0);
            }
            else
            {
                return (int)Math.Round(height * AR_4x3, 0);
            }
        }

        /// <summary>
        /// Inverse of GetWidthFromHeight; for example 1280 gives 720 when wide, and 1280 / 1.3333
        /// rounds to 960 when not.
        /// </summary>
        internal static int GetHeightFromWidth(int width)
        {
            const double AR_4x3 = 1.3333;
            const double AR_16x9 = 1.7778;

            if (PropertyManager.CaptureWidescreen.Value)
            {
                return (int)Math.Round(width / AR_16x9, 0);
            }
            else
            {
                return (int)Math.Round(width / AR_4x3, 0);
            }
        }
    }
}
