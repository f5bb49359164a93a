/*
 * Publishes the count of new video center messages to managed subscribers through
 * VideoCenterNewMessageCountUpdated. NewVideoCenterMessagesCallback passes each count straight to
 * the current handlers. The add and remove accessors are synchronized on the instance, so
 * concurrent subscription changes are serialized.
 */
using System;
using System.Runtime.CompilerServices;
using WillowPM;

namespace gardaLia.Engine
{
	public partial class MessageManager
	{
		public delegate void MessageCountDelegate(int count);

		public delegate void TimeDelegate(long time);

		private MessageManager.MessageCountDelegate _videoCenterNewMessageCountUpdated;

		private unsafe IstiMessageManager* m_messageManager = null;

		private ci m_newVideoCenterMessagesSignal;

		private ck m_lastViewedVideoCenterSignal;

		public event MessageManager.MessageCountDelegate VideoCenterNewMessageCountUpdated
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_videoCenterNewMessageCountUpdated = (MessageManager.MessageCountDelegate)System.Delegate.Combine(_videoCenterNewMessageCountUpdated, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_videoCenterNewMessageCountUpdated = (MessageManager.MessageCountDelegate)System.Delegate.Remove(_videoCenterNewMessageCountUpdated, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected void raise_VideoCenterNewMessageCountUpdated(int value0)
		{
			// Reading the field once into a local means a handler removed on another thread
			// between the null check and the call cannot cause a null invocation.
			MessageManager.MessageCountDelegate videoCenterNewMessageCountUpdated = _videoCenterNewMessageCountUpdated;
			if (videoCenterNewMessageCountUpdated != null)
			{
				videoCenterNewMessageCountUpdated(value0);
			}
		}

		private void NewVideoCenterMessagesCallback(int count)
		{
			_videoCenterNewMessageCountUpdated?.Invoke(count);
		}
	}
}
