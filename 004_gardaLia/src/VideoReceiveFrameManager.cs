using System;
using gardaLia.Engine;

namespace gardaLia
{
	/// <summary>
	/// The received (remote) video image, shared by the displays that show it: made on the first
	/// AddRef and released after the last RemoveRef. Displays follow the image and the frame size
	/// through the two events.
	/// </summary>
	public class VideoReceiveFrameManager
	{
		// The size the remote displays use until a frame says otherwise (their hold and privacy
		// images use the same 960 x 720).
		private const int DefaultWidth = 960;
		private const int DefaultHeight = 720;

		private static VideoReceiveFrameManager _instance;
		private readonly object _lock = new object();
		private DirectXImagePlayback _image;
		private int _refCount;
		private VideoSize _size = new VideoSize { Width = DefaultWidth, Height = DefaultHeight };

		public static VideoReceiveFrameManager Instance => _instance ??= new VideoReceiveFrameManager();

		public event Action<DirectXImagePlayback> ImageSourceChanged;

		public event Action<int, int> FrameSizeChange;

		public int FrameRate { get; private set; }

		public VideoSize GetSize()
		{
			lock (_lock)
			{
				return _size;
			}
		}

		/// <summary>
		/// Drops what is known of the last call's video: its frame rate, and its frame size, which
		/// goes back to the default.
		/// </summary>
		public void Clear()
		{
			bool sizeChanged;
			lock (_lock)
			{
				FrameRate = 0;
				sizeChanged = _size.Width != DefaultWidth || _size.Height != DefaultHeight;
				_size = new VideoSize { Width = DefaultWidth, Height = DefaultHeight };
			}

			if (sizeChanged)
			{
				FrameSizeChange?.Invoke(DefaultWidth, DefaultHeight);
			}
		}

		public DirectXImagePlayback AddRefD3DImage()
		{
			DirectXImagePlayback created = null;
			lock (_lock)
			{
				if (_refCount++ == 0)
				{
					_image = created = new DirectXImagePlayback(_size.Width, _size.Height);
				}
			}

			if (created != null)
			{
				ImageSourceChanged?.Invoke(created);
			}

			return _image;
		}

		public void RemoveRefD3DImage()
		{
			DirectXImagePlayback released = null;
			lock (_lock)
			{
				if (_refCount == 0)
				{
					return;
				}

				if (--_refCount == 0)
				{
					released = _image;
					_image = null;
				}
			}

			if (released != null)
			{
				released.Dispose();
				ImageSourceChanged?.Invoke(null);
			}
		}
	}
}
