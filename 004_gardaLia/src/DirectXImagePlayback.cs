using System;
using System.Windows.Interop;
using System.Windows.Media;

namespace gardaLia
{
	/// <summary>
	/// The image a received video is rendered into: a D3DImage whose back buffer is the renderer's
	/// surface. Views show it through ImageSource.
	/// </summary>
	public class DirectXImagePlayback : IDisposable
	{
		private readonly D3DImage _image = new D3DImage();

		public DirectXImagePlayback(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public ImageSource ImageSource
		{
			get { return _image; }
		}

		public int Width { get; private set; }

		public int Height { get; private set; }

		/// <summary>
		/// Points the image at a new renderer surface (IntPtr.Zero detaches it). A surface the image
		/// cannot share throws, and the image stays unlocked.
		/// </summary>
		public void SetSurface(IntPtr surface, int width, int height)
		{
			Width = width;
			Height = height;
			_image.Lock();
			try
			{
				_image.SetBackBuffer(D3DResourceType.IDirect3DSurface9, surface);
				if (surface != IntPtr.Zero)
				{
					_image.AddDirtyRect(new System.Windows.Int32Rect(0, 0, width, height));
				}
			}
			finally
			{
				_image.Unlock();
			}
		}

		public void Dispose()
		{
			SetSurface(IntPtr.Zero, Width, Height);
		}
	}
}
