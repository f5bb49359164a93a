/*
 * Four internal classes, cd, ce, cf and cg, share one shape around a native pointer held in
 * m_pointer. handlePost passes that pointer and an incoming one to a Module1 function. It then
 * queues m_callbackDelegate on EventQueue.Instance with the wrapper itself as the only argument.
 * Dispose, with either flag, frees the native block through ReleasePointer. The classes differ
 * only in pointer type and in which Module1 function handlePost calls.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using gardaLia;
using gardaLia.Engine;
namespace gardaLia
{
	internal partial class cd : IDisposable
	{
		public delegate void CallbackDelegate(cd signal);

		public unsafe delegate void SignalDelegate(std.cw* sharedPointer);

		private unsafe std.cw* m_pointer;

		private CallbackDelegate m_callbackDelegate;

		private unsafe void ReleasePointer()
		{
			// Reads the 32-bit value at offset 4 of the 8-byte block and hands it to Module1.bbx
			// only when it is nonzero. It then deletes the block with its 8-byte size. A null
			// m_pointer skips all of this.
			std.cw* ptr = m_pointer;
			if (ptr != null)
			{
				uint num = (uint)(*(int*)((nint)ptr + 4));
				if (num != 0)
				{
					Module1.bbx(num);
				}
				Module1.delete(ptr, 8u);
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Both branches release the native block, because unmanaged memory must be freed
			// whether Dispose came from Dispose() or with disposing false.
			if (disposing)
			{
				ReleasePointer();
				return;
			}
			ReleasePointer();
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			// Stops the runtime from calling a finalizer for this object once the pointer is
			// already released.
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

		public unsafe void handlePost(std.cw* sharedPointer)
		{
			// The Module1 call runs synchronously before the post. The callback itself runs when
			// EventQueue dispatches it, not inside handlePost.
			Module1.cgp(m_pointer, sharedPointer);
			object[] args = new object[1] { this };
			CallbackDelegate method = m_callbackDelegate;
			EventQueue.Instance.PostEvent(method, args);
			// Keeps this object reachable until the method ends, so it cannot be finalized while
			// m_pointer is still in use.
			GC.KeepAlive(this);
		}
	}
	internal partial class ce : IDisposable
	{
		public delegate void CallbackDelegate(ce signal);

		public unsafe delegate void SignalDelegate(std.cx* sharedPointer);

		private unsafe std.cx* m_pointer;

		private CallbackDelegate m_callbackDelegate;

		private unsafe void ReleasePointer()
		{
			// Same release steps as cd.ReleasePointer, for the std.cx block.
			std.cx* ptr = m_pointer;
			if (ptr != null)
			{
				uint num = (uint)(*(int*)((nint)ptr + 4));
				if (num != 0)
				{
					Module1.bbx(num);
				}
				Module1.delete(ptr, 8u);
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleasePointer();
				return;
			}
			ReleasePointer();
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

		public unsafe void handlePost(std.cx* sharedPointer)
		{
			// Same as cd.handlePost, but through Module1.cgn.
			Module1.cgn(m_pointer, sharedPointer);
			object[] args = new object[1] { this };
			CallbackDelegate method = m_callbackDelegate;
			EventQueue.Instance.PostEvent(method, args);
			GC.KeepAlive(this);
		}
	}
	internal partial class cf : IDisposable
	{
		public delegate void CallbackDelegate(cf signal);

		public unsafe delegate void SignalDelegate(std.cy* sharedPointer);

		private unsafe std.cy* m_pointer;

		private CallbackDelegate m_callbackDelegate;

		private unsafe void ReleasePointer()
		{
			// Same release steps as cd.ReleasePointer, for the std.cy block.
			std.cy* ptr = m_pointer;
			if (ptr != null)
			{
				uint num = (uint)(*(int*)((nint)ptr + 4));
				if (num != 0)
				{
					Module1.bbx(num);
				}
				Module1.delete(ptr, 8u);
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleasePointer();
				return;
			}
			ReleasePointer();
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

		public unsafe void handlePost(std.cy* sharedPointer)
		{
			// Same as cd.handlePost, but through Module1.cgl.
			Module1.cgl(m_pointer, sharedPointer);
			object[] args = new object[1] { this };
			CallbackDelegate method = m_callbackDelegate;
			EventQueue.Instance.PostEvent(method, args);
			GC.KeepAlive(this);
		}
	}
	internal partial class cg : IDisposable
	{
		public delegate void CallbackDelegate(cg signal);

		public unsafe delegate void SignalDelegate(std.cz* sharedPointer);

		private unsafe std.cz* m_pointer;

		private CallbackDelegate m_callbackDelegate;

		private unsafe void ReleasePointer()
		{
			// Same release steps as cd.ReleasePointer, for the std.cz block.
			std.cz* ptr = m_pointer;
			if (ptr != null)
			{
				uint num = (uint)(*(int*)((nint)ptr + 4));
				if (num != 0)
				{
					Module1.bbx(num);
				}
				Module1.delete(ptr, 8u);
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleasePointer();
				return;
			}
			ReleasePointer();
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

		public unsafe void handlePost(std.cz* sharedPointer)
		{
			// Same as cd.handlePost, but through Module1.cgj.
			Module1.cgj(m_pointer, sharedPointer);
			object[] args = new object[1] { this };
			CallbackDelegate method = m_callbackDelegate;
			EventQueue.Instance.PostEvent(method, args);
			GC.KeepAlive(this);
		}
	}
}
