/*
 * Holds one video frame as an unmanaged I420 buffer with its width, height and format. The static
 * constructor builds the black frames by filling the Y plane with 0 and both chroma planes with
 * 0x80. GetFrameData loads an image through a WPF BitmapImage and copies its pixels into a
 * temporary unmanaged buffer. ConvertToI420 then builds a new planar buffer from it, and the
 * temporary buffer is freed. ConvertToI420 converts every pixel to YUV, then writes the full Y
 * plane and one averaged U and V sample for each 2x2 block.
 */
using Common.Extensions;
using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using gardaLia.Devices;

namespace Common.AppAudioVideo
{
	public class FrameData
	{
        /// <summary>
        /// Components of one pixel. In the struct that Average returns, Y holds the sample count
        /// rather than luma.
        /// </summary>
        private struct YUV
        {
            public int Y;
            public int U;
            public int V;
        }
		public static FrameData CameraInUse;
		public static FrameData NoCameraFound;
		public static FrameData InitializingCamera;
		public static FrameData Black;
		public static FrameData BlackWide;
		public nint Frame;
		public int Width;
		public int Height;
		public VideoFormat Format;

		static FrameData()
		{
			// In 8-bit YUV, 0x80 is the mid-point that means no colour, so Y 0 with chroma 0x80
			// gives black.
			Black = GenerateFrame(640, 480, 0x00, 0x80);
			BlackWide = GenerateFrame(640, 360, 0x00, 0x80);
		}

		private static FrameData GenerateFrame(int width, int height, byte yColor, byte uvColor)
		{
			FrameData frameData = new FrameData()
			{
				Width = width,
				Height = height,
			};
			int Pels = frameData.Height * frameData.Width;
			// I420 is a full Y plane followed by two quarter-size chroma planes; 640x480 gives
			// 307200 + 153600 = 460800 bytes.
			int Pitch = Pels + (Pels / 2);

			frameData.Frame = Marshal.AllocHGlobal(Pitch);
			frameData.Format = VideoFormat.I420;
			// Write the Y plane data
			for(int i = 0; i < Pels; i++)
			{
				Marshal.WriteByte(frameData.Frame, i, yColor);
			}
			// Write the U and V plane data
			for(int i = Pels; i < Pitch; i++)
			{
				Marshal.WriteByte(frameData.Frame, i, uvColor);
			}
			return frameData;
		}
		private static FrameData GetFrameData(String URL)
		{
			FrameData result = new FrameData();

			BitmapImage bmp = new BitmapImage(new Uri(URL));
			result.Width = bmp.PixelWidth;
			result.Height = bmp.PixelHeight;
			result.Format = VideoFormat.I420;

			int PixelBufferSize = (result.Width * result.Height * 4);
			nint PixelData = Marshal.AllocHGlobal(PixelBufferSize);

			// A stride of Width*4 treats the image as 32 bits per pixel; ConvertToI420 allocates
			// its own output buffer, so this buffer can be freed afterwards.
			bmp.CopyPixels(new System.Windows.Int32Rect(0, 0, result.Width, result.Height), PixelData, PixelBufferSize, result.Width * 4);

			// Convert to I420
			result.Frame = ConvertToI420(PixelData, result.Width, result.Height);
			Marshal.FreeHGlobal(PixelData);
			return result;
		}

		private static nint ConvertToI420(nint PixelData, int Width, int Height)
		{
			int Pels = Width * Height;
			var YUVData = new YUV[Pels];

			// Generate YUV data
			for(int i = 0; i < Height; i++)
			{
				for(int j = 0; j < Width; j++)
				{
					int YUVIndex = j + (i * Width);
					// Reads source column Width-j-1, so the output is mirrored left to right;
					// bytes are taken as B, G, R, A, and alpha is unused.
					int PixelIndex = (((Width - j - 1) + (i * Width)) * 4);
					byte pixelB = Marshal.ReadByte(PixelData, PixelIndex);
					byte pixelG = Marshal.ReadByte(PixelData, PixelIndex + 1);
					byte pixelR = Marshal.ReadByte(PixelData, PixelIndex + 2);
					byte pixelA = Marshal.ReadByte(PixelData, PixelIndex + 3);
					// Integer BT.601 studio-range formulas: Y lands in 16..235 and chroma is
					// centred on 128; adding 128 before the >> 8 rounds the result.
					YUVData[YUVIndex].Y = ((((66 * pixelR) + (129 * pixelG) + (25 * pixelB) + 128) >> 8) + 16);
					YUVData[YUVIndex].U = ((((-38 * pixelR) - (74 * pixelG) + (112 * pixelB) + 128) >> 8) + 128);
					YUVData[YUVIndex].V = ((((112 * pixelR) - (94 * pixelG) - (18 * pixelB) + 128) >> 8) + 128);
				}
			}

			// Copy the Y data
			int PelCount = Pels + (Pels / 2);
			var result = Marshal.AllocHGlobal(PelCount);
			for(int i = 0; i < Pels; i++)
			{
				Marshal.WriteByte(result, i, (byte)YUVData[i].Y);
			}

			var VOffset = (Pels + (Pels / 4));
			// U is written at Pels and V a quarter-plane after it, so U comes before V in the
			// buffer.
			var UOffset = (Pels);
			// Copy the U and V data (averaging the components)
			for(int i = 0; i < (Pels / 4); i++)
			{
				// Chroma index i maps to the top-left pixel of its 2x2 block; with Width 640, i =
				// 321 gives x = 2 and y = 2.
				var Avg = FrameData.Average(YUVData, (i % (Width / 2)) * 2, (i / (Width / 2)) * 2, Width, Height);
				Marshal.WriteByte(result, UOffset + i, (byte)Avg.U);
				Marshal.WriteByte(result, VOffset + i, (byte)Avg.V);
			}
			return result;
		}
		private static YUV Average(YUV[] Data, int X, int Y, int Width, int Height)
		{
			// Averages U and V over the 3x3 neighbourhood around (X, Y), with the bounds limited
			// by Clamp, and divides by the number of samples actually summed.
			int x1 = (X - 1).Clamp(0, Width);
			int y1 = (Y - 1).Clamp(0, Height);
			int x2 = (X + 1).Clamp(0, Width);
			int y2 = (Y + 1).Clamp(0, Height);
			int count = 0;
			int sumU = 0;
			int sumV = 0;
			for(int i = y1; i <= y2; i++)
			{
				for(int j = x1; j <= x2; j++)
				{
					count++;
					sumU += Data[i * Width + j].U;
					sumV += Data[i * Width + j].V;
				}
			}
			return new YUV()
			{
				Y = count,
				U = (sumU / count),
				V = (sumV / count)
			};
		}
		public enum FrameType
		{
			Default,
			CameraInUse,
			NoCameraFound,
			InitializingCamera,
			Black,
			CamerasBeingReset,
		}
	}
}
