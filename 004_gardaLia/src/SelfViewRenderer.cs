using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using gardaLia.Engine;
using ManagedDirectX;

namespace gardaLia
{
	/// <summary>
	/// Draws the self view's frames through the DirectX playback of their colour space: NV12 frames
	/// through DirectXPlaybackNV12, the others through DirectXPlaybackI420, RGB24 (B, G, R) and
	/// YUV422 (YUY2) frames turned into I420 first. It starts with the I420 playback the capture
	/// manager's placeholder frames need and swaps it when the colour space changes.
	/// </summary>
	internal sealed class SelfViewRenderer : IDisposable
	{
		private const int DefaultWidth = 640;
		private const int DefaultHeight = 480;

		private DirectXPlayback _playback;
		private UnmanagedMemoryStream _shader;
		private IntPtr _i420;
		private int _i420Length;

		public SelfViewRenderer()
		{
			Create(false, DefaultWidth, DefaultHeight);
		}

		/// <summary>The render target the frames are drawn into (IntPtr.Zero while there is none).</summary>
		public IntPtr Surface => _playback == null ? IntPtr.Zero : _playback.GetSurface();

		/// <summary>
		/// Draws one frame; returns the surface it was drawn into, or IntPtr.Zero when nothing was drawn.
		/// </summary>
		public unsafe IntPtr Draw(IntPtr frame, int width, int height, ColorSpace colorSpace)
		{
			if (frame == IntPtr.Zero || width <= 0 || height <= 0)
				return IntPtr.Zero;
			bool nv12 = colorSpace == ColorSpace.COLORSPACE_NV12;
			if (_playback == null || (_playback is DirectXPlaybackNV12) != nv12)
				Create(nv12, width, height);
			if (!_playback.InitializeSucceeded || !_playback.RenderSizeChange(width, height))
				return IntPtr.Zero;
			byte* y = (byte*)frame;
			if (nv12)
				_playback.WriteToTexture(new FrameInfo(y, y + width * height, null, width, width, 0, width, height));
			else if (colorSpace == ColorSpace.RGB24 || colorSpace == ColorSpace.YUV422)
				_playback.WriteToTexture(new FrameInfo(ToI420(y, width, height, colorSpace == ColorSpace.RGB24), width, height));
			else
				_playback.WriteToTexture(new FrameInfo(frame, width, height));
			return _playback.Render() ? _playback.GetSurface() : IntPtr.Zero;
		}

		private void Create(bool nv12, int width, int height)
		{
			ReleasePlayback();
			// The compiled shaders ship as resources of this assembly; where one is missing, the
			// blank placeholder is taken.
			Assembly assembly = typeof(SelfViewRenderer).Assembly;
			_shader = (UnmanagedMemoryStream)(assembly.GetManifestResourceStream(nv12 ? "gardaLia.Shaders.NV12.ps" : "gardaLia.Shaders.I420.ps")
				?? assembly.GetManifestResourceStream("gardaLia.Shaders.Placeholder.ps"));
			_playback = nv12 ? new DirectXPlaybackNV12(IntPtr.Zero, width, height, _shader) : new DirectXPlaybackI420(IntPtr.Zero, width, height, _shader);
		}

		/// <summary>
		/// BT.601 studio range as FrameData converts; each 2 x 2 block takes the chroma of its top-left pixel.
		/// </summary>
		private unsafe IntPtr ToI420(byte* source, int width, int height, bool rgb)
		{
			int length = width * height * 3 / 2;
			if (_i420Length != length)
			{
				Marshal.FreeHGlobal(_i420);
				_i420 = Marshal.AllocHGlobal(length);
				_i420Length = length;
			}
			byte* y = (byte*)_i420, u = y + width * height, v = u + (width / 2) * (height / 2);
			for (int row = 0; row < height; row++)
			{
				for (int col = 0; col < width; col++)
				{
					byte* p = source + (row * width + col) * (rgb ? 3 : 2);
					bool chroma = row % 2 == 0 && col % 2 == 0;
					int c = (row / 2) * (width / 2) + col / 2;
					if (rgb)
					{
						int b = p[0], g = p[1], r = p[2];
						y[row * width + col] = (byte)(((66 * r + 129 * g + 25 * b + 128) >> 8) + 16);
						if (chroma)
						{
							u[c] = (byte)(((-38 * r - 74 * g + 112 * b + 128) >> 8) + 128);
							v[c] = (byte)(((112 * r - 94 * g - 18 * b + 128) >> 8) + 128);
						}
					}
					else
					{
						// YUY2: Y0 U Y1 V for each pair of pixels.
						y[row * width + col] = p[0];
						if (chroma)
						{
							u[c] = p[1];
							v[c] = p[3];
						}
					}
				}
			}
			return _i420;
		}

		private void ReleasePlayback()
		{
			_playback?.Dispose();
			_shader?.Dispose();
			_playback = null;
			_shader = null;
		}

		public void Dispose()
		{
			ReleasePlayback();
			Marshal.FreeHGlobal(_i420);
			_i420 = IntPtr.Zero;
			_i420Length = 0;
		}
	}
}
