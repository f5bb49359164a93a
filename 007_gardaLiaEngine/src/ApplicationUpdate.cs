/*
 * Holds an update's version and download path as two plain settable properties with no checks or
 * defaults.
 */
using System;

namespace gardaLia.Engine
{
	public class ApplicationUpdate
	{
		public Version Version
		{
			get { return _version; }
			set { _version = value; }
		}

		public string DownloadPath
		{
			get { return _downloadPath; }
			set { _downloadPath = value; }
		}
		
		private Version _version;
		private string _downloadPath;
	}
}
