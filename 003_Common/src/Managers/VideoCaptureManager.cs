/*
 * Runs one camera at a time on a dedicated STA thread with its own WPF Dispatcher, and forwards
 * that camera's frames to NewFrame subscribers. Public methods queue their work onto that thread
 * through CaptureThreadInvoke. Device selection and resolution changes run there, and the camera's
 * state events decide which frame and snapshot callbacks are wired up. When no live frames are
 * available, black placeholder frames plus a FrameData.FrameType are sent through NewFrame and
 * ShowFrameType instead. Initialize must run first: setup returns nothing while the state is
 * Uninitialized, and the property subscriptions it makes are removed again in Shutdown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Common.AppAudioVideo;
using gardaLia;
using gardaLia.Devices;
using gardaLia.Engine;

namespace Common.Managers
{
	public class VideoCaptureManager : IDisposable
	{
		public enum InitializationState
		{
			Uninitialized,
			Initializing,
			Initialized
		}

		/// <summary>
		/// Created eagerly, so first use of Instance runs the constructor, which starts the capture
		/// thread and blocks until that thread's dispatcher exists.
		/// </summary>
		public static VideoCaptureManager Instance { get; } = new VideoCaptureManager();

		private Dispatcher CaptureDispatcher;
		public InitializationState CurrentState { get; private set; }
		/// <summary>
		/// While true, CaptureDeviceSetup and TryRecoverCamera return early, and
		/// NoPrivacyOrExternal is false, so capture is not started and incoming frames are dropped.
		/// </summary>
		public bool ExternalCameraUse;

		public event Action<IntPtr, int, int, ColorSpace> NewFrame;
		public event Action<CameraFrameBuffer> PictureFrame;
		public event Action<Camera> CaptureDeviceChanged;
		public event Action<FrameData.FrameType> ShowFrameType;

		private Camera _captureDevice;
		private Task ResetCameraTask;
		private CancellationTokenSource resetTaskCancelationToken;

		/// <summary>
		/// The setter moves the CameraStateChange subscription from the old device to the new one,
		/// raises CaptureDeviceChanged, and recomputes MaxCaptureLines. Assigning the device
		/// already held does nothing.
		/// </summary>
		public Camera CaptureDevice
		{
			get
			{
				return _captureDevice;
			}
			set
			{
				if(_captureDevice != value)
				{
					if(_captureDevice != null)
						_captureDevice.CameraStateChange -= CameraStateChange;
					_captureDevice = value;
					if(_captureDevice != null)
						_captureDevice.CameraStateChange += CameraStateChange;

					CaptureDeviceChanged?.Invoke(_captureDevice);

					SpeedSettingChanged(null, null);
				}
			}
		}

		private void CameraStateChange(CameraStates state)
		{
			switch(state)
			{
				case CameraStates.Error:
					{
						// If the device still reports Error, the placeholder is CamerasBeingReset;
						// otherwise it is NoCameraFound.
						var frameType = (CaptureDevice.CurrentState == CameraStates.Error) ?
							FrameData.FrameType.CamerasBeingReset : FrameData.FrameType.NoCameraFound;
						// A fresh token source is created on every Error event, but a new task is
						// started only if none is already running.
						resetTaskCancelationToken = new CancellationTokenSource();
						var token = resetTaskCancelationToken.Token;
						if(ResetCameraTask == null)
						{
							ResetCameraTask = new Task(() =>
							{
								// Sends up to 50 placeholder frames 100 ms apart, which is roughly
								// 5 seconds. StartCapture cancels this loop early.
								for(int k = 0; k < 50 && !token.IsCancellationRequested; ++k)
								{
									ReceiveFrame(frameType);
									System.Threading.Thread.Sleep(100);
								}
							}, token);
							// Clears the task so a later Error can start another one, and queues a
							// capture restart only if the loop was not cancelled.
							ResetCameraTask.ContinueWith(task =>
							{
								ResetCameraTask = null;
								if(!token.IsCancellationRequested)
									CaptureThreadInvoke(StartCapture);
							});
							ResetCameraTask.Start();
						}
						break;
					}
				case CameraStates.Stopped:
					ReceiveFrame(FrameData.FrameType.Black);
					// Detaching the handlers means a stopped camera delivers no frames or
					// snapshots to this manager.
					CaptureDevice.ReceiveFrame = null;
					CaptureDevice.ReceiveSnapshot = null;
					break;
				case CameraStates.Active:
					ReceiveFrame(FrameData.FrameType.Black);
					// Frames and snapshots are wired only once the camera is Active; the
					// conference is then told about the device and saved camera settings are
					// loaded.
					CaptureDevice.ReceiveFrame = CaptureDeviceNewFrame;
					CaptureDevice.ReceiveSnapshot = CaptureDevice_ReceiveSnapshot;
					ConferenceManager.SetCurrentCaptureDevice(CaptureDevice);
					var savedSettings = new SavedCameraSettings();
					savedSettings.Load(CaptureDevice);
					break;
			}
		}

		private object InitializerLock = new object();

		/// <summary>
		/// MinWidth is the lower bound for capture width; MinHeight is derived from it further
		/// down.
		/// </summary>
		private const int MinWidth = 640;
		private const int VGAWidth = 640;
		private const int VGAHeight = 480;
		/// <summary>
		/// Output dimensions requested from the camera; SetEncodeResolution and SetVGAResolution
		/// update them and recording paths use them.
		/// </summary>
		private int EncodeWidth = 640;
		private int EncodeHeight = 480;
		/// <summary>
		/// Static and shared by every instance; GetDevices creates it on first use and refreshes it
		/// afterwards.
		/// </summary>
		private static CameraCapture CaptureList;
		/// <summary>
		/// Dispatcher.Run blocks the new thread until the dispatcher is shut down in Dispose.
		/// Waiting on dispatcherReady guarantees CaptureDispatcher is set before the constructor
		/// returns. The thread is not a background thread, so it keeps running until that shutdown.
		/// </summary>
		public VideoCaptureManager()
		{
			AllowVideoCapture = true;
			var dispatcherReady = new ManualResetEventSlim(false);
			var captureThread = new System.Threading.Thread(() =>
			{
				CaptureDispatcher = Dispatcher.CurrentDispatcher;
				dispatcherReady.Set();
				Dispatcher.Run();
			}) { Name = "VideoCaptureManager" };
			captureThread.SetApartmentState(System.Threading.ApartmentState.STA);
			captureThread.Start();
			dispatcherReady.Wait();
		}

		/// <summary>
		/// The lock together with the Uninitialized check makes repeated calls do nothing. The
		/// state only reaches Initialized later, in CaptureDeviceSetup on the capture thread.
		/// </summary>
		public void Initialize(bool startCapture)
		{
			Logger.Trace("VideoCaptureManager.Instance.Initialize()", TraceCategory.GeneralTrace);
			lock(InitializerLock)
			{
				if(CurrentState == InitializationState.Uninitialized)
				{
					CurrentState = InitializationState.Initializing;
					VideoLink.CaptureSizeEvent += SetEncodeResolution;

					PropertyManager.MaxCaptureLines.PropertyChanged += MaxCaptureLines_PropertyChanged;
					PropertyManager.MaxSendSpeed.PropertyChanged += SpeedSettingChanged;
					PropertyManager.AutoSpeedSetting.PropertyChanged += SpeedSettingChanged;
					PropertyManager.CaptureWidescreen.PropertyChanged += SpeedSettingChanged;
					ConferenceManager.ExternalCameraUseChanged += OnExternalCameraUseChanged;

					SetupPreferedVideoCaptureDevice(startCapture);
				}
			}
		}

		public DispatcherOperation SetupPreferedVideoCaptureDevice()
		{
			return SetupPreferedVideoCaptureDevice(true);
		}

		/// <summary>
		/// Returns null without queuing anything while the state is Uninitialized.
		/// </summary>
		private DispatcherOperation SetupPreferedVideoCaptureDevice(bool startCapture)
		{
			if(CurrentState != InitializationState.Uninitialized)
			{
				return CaptureThreadInvoke(() =>
				{
					CaptureDeviceSetup(startCapture);
				});
			}
			return null;
		}

		/// <summary>
		/// If the current device is the preferred one, this either starts capture or resets the
		/// resolution, then returns without touching CurrentState. Otherwise it stops any active
		/// device, picks a new one, and marks the manager Initialized.
		/// </summary>
		public void CaptureDeviceSetup(bool ShouldCaptureStart)
		{
			if(ExternalCameraUse)
				return;

			if(CaptureDevice != null)
			{
				if(LocalDevicePreferences.VideoCaptureDevice.Equals(DeviceID()))
				{
					//Turn on video
					CameraInformation info = new CameraInformation(CaptureDevice);

					var selectedAspect = PropertyManager.CaptureWidescreen.Value ? AspectRatios.SixteenByNine : AspectRatios.FourByThree;
					var bestResolution = info.GetBestCapability(selectedAspect, false);
					if(ShouldCaptureStart && CaptureDevice.CurrentState != CameraStates.Active)
					{
						StartCapture();
					}
					else
					{
						if(bestResolution != null)
						{
							SetDefaultVideoResolution();
						}
					}
					return;
				}
				else
				{
					if(CaptureDevice.CurrentState == CameraStates.Active)
						StopCapture();
				}
			}
			CaptureDevice = GetDevice();
			CurrentState = InitializationState.Initialized;
			if(CaptureDevice != null)
			{
				// Zeroing the cached resolution forces SetVideoResolutionProtected past its "same
				// size" early return.
				CurrentWidthResolution = 0;
				CurrentHeightResolution = 0;
				SetDefaultVideoResolution();

				// This placeholder stays until the camera reports Active and real frames arrive.
				ReceiveFrame(FrameData.FrameType.InitializingCamera);
			}
			else
			{
				ReceiveFrame(FrameData.FrameType.NoCameraFound);
			}
		}

		public bool AllowVideoCapture { get; set; }

		/// <summary>
		/// Runs on the capture thread, and only once Initialized. If no camera is found, the
		/// current one is stopped and cleared. If a camera is found that is not Active, it is set
		/// up as new, swapped in for a different one, or left as is. A setup pass is then queued,
		/// which starts the preferred device if it is idle. A found camera that is already Active
		/// is left alone.
		/// </summary>
		public void TryRecoverCamera()
		{
			if(ExternalCameraUse)
				return;

			CaptureThreadInvoke(() =>
			{
				if(CurrentState == InitializationState.Initialized)
				{
					Camera foundDevice = GetDevice();
					if(foundDevice == null) //No Camera Found, we have to keep trying until we find one
					{
						Logger.Trace("No Camera Found", TraceCategory.VideoTrace);
						//Null out the capture device in case we found one and had issues
						if(CaptureDevice != null)
						{
							StopCapture();
							ReceiveFrame(FrameData.FrameType.NoCameraFound);
							//Null out the capture device so that when we find one all the settings are re-configured
							CaptureDevice = null;
						}
					}
					else if(foundDevice.CurrentState != CameraStates.Active)
					{
						//if the existing capture device is non-existent or the old one doesn't match the new 1, re-configure to use the new one
						if(CaptureDevice == null)
						{
							Logger.Trace("New Camera Found", TraceCategory.VideoTrace);
							CaptureDeviceSetup(NoPrivacyOrExternal);
						}
						else if(CaptureDevice != foundDevice)
						{
							Logger.Trace("Switching Cameras", TraceCategory.VideoTrace);
							StopCapture();
							CaptureDevice = null;
							CaptureDeviceSetup(NoPrivacyOrExternal);
						}
						else
						{
							Logger.Trace("Restarting Camera", TraceCategory.VideoTrace);
						}

						SetupPreferedVideoCaptureDevice();
					}
				}
				else
				{
					Logger.Trace("Don't try to recover the camera when not initialized.", TraceCategory.VideoTrace);
				}
			});
		}

		public void ResetVideoResolution()
		{
			if(CurrentState == InitializationState.Initialized)
			{
				CaptureThreadInvoke(SetDefaultVideoResolution);
			}
		}

		public void StartVideoCapture()
		{
			if(CurrentState == InitializationState.Initialized)
			{
				CaptureThreadInvoke(StartCapture);
			}
		}

		public void StopVideoCapture()
		{
			CaptureThreadInvoke(StopCapture);
		}

		/// <summary>
		/// Queued, unlike OnExternalCameraUseChanged, so the flag changes in order with the other
		/// capture-thread work.
		/// </summary>
		public void SetExternalCallUse(bool value)
		{
			CaptureThreadInvoke(() =>
			{
				ExternalCameraUse = value;
			});
		}

		public bool CanTakePicture()
		{
			return CaptureDevice != null;
		}

		/// <summary>
		/// With no device, reports MinWidth by MinHeight.
		/// </summary>
		public VideoSize CaptureSize
		{
			get
			{
				if(CaptureDevice == null)
					return new VideoSize { Width = MinWidth, Height = MinHeight };
				return new VideoSize { Width = CaptureDevice.EncodeWidth, Height = CaptureDevice.EncodeHeight };
			}
		}

		public VideoFormat CaptureFormat
		{
			get
			{
				if(CaptureDevice != null && CaptureDevice.CurrentAttribute != null)
					return CaptureDevice.CurrentAttribute.VideoFormat;
				// With no device or no current attribute, reports the union of these formats.
				return VideoFormat.RGB24 | VideoFormat.RGB48 | VideoFormat.RGB32 | VideoFormat.MJPG | VideoFormat.MJPGC;
			}
		}

		/// <summary>
		/// Last requested size before clamping; SetVideoResolutionProtected compares against it to
		/// skip repeated requests.
		/// </summary>
		private int CurrentWidthResolution = 0;
		private int CurrentHeightResolution = 0;


		private int MinHeight { get { return CameraInformation.GetHeightFromWidth(MinWidth); } }

		/// <summary>
		/// Only acts once Initialized. The best capability for the selected aspect sets the capture
		/// size from NativeWidth and the encode size from Width. Capture restarts only when privacy
		/// and external use are both off, and the encode size is left alone while recording.
		/// </summary>
		private void SetDefaultVideoResolution()
		{
			if(CurrentState == InitializationState.Initialized)
			{
				CameraInformation info = new CameraInformation(CaptureDevice);
				var selectedAspect = PropertyManager.CaptureWidescreen.Value ? AspectRatios.SixteenByNine : AspectRatios.FourByThree;
				var bestResolution = info.GetBestCapability(selectedAspect, false);
				if(bestResolution != null)
				{
					//set the resolution to the best resolution but scale it down for encoding
					SetVideoResolutionProtected(bestResolution.NativeWidth, bestResolution.Height, NoPrivacyOrExternal);
					if(!VideoLink.IsRecording())
						SetEncodeResolution(bestResolution.Width, bestResolution.Height);
				}
				else
				{
					SetVideoResolutionProtected(MinWidth, MinHeight, NoPrivacyOrExternal);
					if(!VideoLink.IsRecording())
						SetEncodeResolution(MinWidth, MinHeight);
				}
			}
		}

		/// <summary>
		/// Raises capture to 640x480 only when the current attribute is missing or smaller; the
		/// output is then fixed at VGA either way.
		/// </summary>
		public void SetVGAResolution()
		{
			CaptureThreadInvoke(() =>
			{
				if(CaptureDevice != null)
				{
					if(CaptureDevice.CurrentAttribute == null
						|| CaptureDevice.CurrentAttribute.Width < VGAWidth
						|| CaptureDevice.CurrentAttribute.Height < VGAHeight)
					{
						SetVideoResolutionProtected(VGAWidth, VGAHeight);
					}

					EncodeWidth = VGAWidth;
					EncodeHeight = VGAHeight;
					CaptureDevice.CaptureDimensions(CaptureDevice.CurrentAttribute, VGAWidth, VGAHeight);
				}
			});
		}

		/// <summary>
		/// Also handles VideoLink.CaptureSizeEvent. Zero sizes are stored but not applied to the
		/// camera. The explicit message replaces the caller name in the dispatcher trace.
		/// </summary>
		public void SetEncodeResolution(int inWidth, int inHeight)
		{
			CaptureThreadInvoke(() =>
			{
				EncodeWidth = inWidth;
				EncodeHeight = inHeight;
				if(inWidth == 0 || inHeight == 0)
				{
					return;
				}
				CaptureDevice?.CaptureDimensions(CaptureDevice.CurrentAttribute, inWidth, inHeight);
			},
			$"SetEncodeResolution(inWidth:{inWidth}, inHeight:{inHeight})");
		}

		/// <summary>
		/// Example: a request for 320x240 clamps width to 640 and height to MinHeight, while the
		/// cache keeps 320x240. The exact search then looks for 320x240, and if none exists
		/// ClosestMatch(640, MinHeight) chooses the attribute. Output dimensions come from the
		/// encode size while recording, otherwise from the requested 320x240.
		/// </summary>
		private void SetVideoResolutionProtected(int inWidth, int inHeight, bool ShouldStartCapture = true)
		{
			if(CurrentWidthResolution == inWidth && CurrentHeightResolution == inHeight)
				return;

			int width = (inWidth < MinWidth) ? MinWidth : inWidth;
			int height = (inHeight < MinHeight) ? MinHeight : inHeight;
			
			CurrentWidthResolution = inWidth;
			CurrentHeightResolution = inHeight;

			if(CaptureDevice != null)
			{
				if(CaptureDevice.CurrentState == CameraStates.Active)
				{
					// Same mode already running: only the output dimensions change, without a
					// restart, and the frame handler is detached while they do.
					if(CaptureDevice.CurrentAttribute.Width == width && CaptureDevice.CurrentAttribute.Height == height)
					{
						CaptureDevice.ReceiveFrame = null;
						if(VideoLink.IsRecording())
							CaptureDevice.CaptureDimensions(CaptureDevice.CurrentAttribute, EncodeWidth, EncodeHeight);
						else
							CaptureDevice.CaptureDimensions(CaptureDevice.CurrentAttribute, inWidth, inHeight);
						CaptureDevice.ReceiveFrame = CaptureDeviceNewFrame;
						return;
					}

					StopCapture();
				}

				// Exact-size match: highest frame rate first, then the lowest VideoFormat value.
				var match = (from att in CaptureDevice.Attributes
					.Where(CameraInformation.IsAttributeSupported)
					.Where(x => x.Width == CurrentWidthResolution && x.Height == CurrentHeightResolution)
					orderby att.FrameRate descending, att.VideoFormat ascending
					select att).FirstOrDefault();

				if(match != null)
				{
					CaptureDevice.CurrentAttribute = match;
					if(VideoLink.IsRecording())
						CaptureDevice.CaptureDimensions(CaptureDevice.CurrentAttribute, EncodeWidth, EncodeHeight);
					else
						CaptureDevice.CaptureDimensions(CaptureDevice.CurrentAttribute, CurrentWidthResolution, CurrentHeightResolution);
				}
				else
				{
					// ClosestMatch can return null; output dimensions are then set only while
					// recording.
					var close = ClosestMatch(width, height);
					CaptureDevice.CurrentAttribute = close;
					if(VideoLink.IsRecording())
						CaptureDevice.CaptureDimensions(CaptureDevice.CurrentAttribute, EncodeWidth, EncodeHeight);
					else if(CaptureDevice.CurrentAttribute != null)
						CaptureDevice.CaptureDimensions(CaptureDevice.CurrentAttribute, inWidth, inHeight);
				}
				// Reports the chosen attribute to the conference, even when it is null.
				ConferenceManager.SetCurrentCaptureAttributes(CaptureDevice.CurrentAttribute);
				Logger.Trace($"Current capture set to {CaptureDevice.CurrentAttribute?.Width} x {CaptureDevice.CurrentAttribute?.Height}", TraceCategory.VideoTrace);

				if(ShouldStartCapture)
				{
					StartCapture();
				}
			}
		}

		/// <summary>
		/// Stopping and clearing the device is queued, while the unsubscriptions and the reset to
		/// Uninitialized happen right away on the calling thread.
		/// </summary>
		public void Shutdown()
		{
			CaptureThreadInvoke(() =>
			{
				StopCapture();
				CaptureDevice = null;
			});

			PropertyManager.MaxCaptureLines.PropertyChanged -= MaxCaptureLines_PropertyChanged;
			PropertyManager.MaxSendSpeed.PropertyChanged -= SpeedSettingChanged;
			PropertyManager.AutoSpeedSetting.PropertyChanged -= SpeedSettingChanged;
			PropertyManager.CaptureWidescreen.PropertyChanged -= SpeedSettingChanged;
			ConferenceManager.ExternalCameraUseChanged -= OnExternalCameraUseChanged;

			VideoLink.CaptureSizeEvent -= SetEncodeResolution;
			CurrentState = InitializationState.Uninitialized;
		}

		/// <summary>
		/// Off copies MaxAutoSpeedCaptureLines. The HD modes keep the last band, in list order,
		/// that passes CanFlowUpTo before the first one that fails. They then take the shortest
		/// attribute at least that size, or failing that the tallest one no larger. For a 1280x720
		/// band and attribute heights 480, 720 and 1080 (widths of at least 1280), 720 is chosen.
		/// The result is never below MinHeight, and other AutoSpeed values change nothing.
		/// </summary>
		private void SpeedSettingChanged(object sender, PropertyChangedEventArgs e)
		{
			var setting = PropertyManager.AutoSpeedSetting.Value;

			switch(setting)
			{
				case AutoSpeed.Off:
					PropertyManager.MaxCaptureLines.Value = PropertyManager.MaxAutoSpeedCaptureLines.Value;
					break;
				case AutoSpeed.HD3600:
				case AutoSpeed.HD7200:
					{
						if(CaptureDevice != null)
						{

							var bands = PropertyManager.CaptureWidescreen.Value ? CaptureSizeBand.H264_16x9Bands : CaptureSizeBand.H264_4x3Bands;
							if(bands != null)
							{
								int height = MinHeight;
								CaptureSizeBand bestBand = null;
								foreach(CaptureSizeBand cs in bands)
								{
									if(!cs.CanFlowUpTo(8100, PropertyManager.MaxSendSpeed.Value))
									{
										break;
									}

									bestBand = cs;
								}

								if(bestBand != null)
								{
									var match = CaptureDevice.Attributes
										.Where(x => x.Width >= bestBand.Width && x.Height >= bestBand.Height)
										.OrderBy(x => x.Height)
										.FirstOrDefault();

									//No matching resolution
									if(match == null)
									{
										match = CaptureDevice.Attributes
											.Where(x => x.Width <= bestBand.Width && x.Height <= bestBand.Height)
											.OrderByDescending(x => x.Height)
											.FirstOrDefault();
									}

									if(match != null)
									{
										//closest vertical Resolution.
										height = match.Height;
									}
								}

								PropertyManager.MaxCaptureLines.Value = Math.Max(height, MinHeight);
							}
						}
					}
					break;
			}
		}

		/// <summary>
		/// Re-derives the resolution on the capture thread.
		/// </summary>
		private void MaxCaptureLines_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			Logger.Trace($"Max Capture Lines set to: {PropertyManager.MaxCaptureLines.Value}", TraceCategory.VideoTrace);
			CaptureThreadInvoke(SetDefaultVideoResolution);
		}

		/// <summary>
		/// Sets the flag on the raising thread, then queues a stop or a start.
		/// </summary>
		private void OnExternalCameraUseChanged(bool inUse)
		{
			ExternalCameraUse = inUse;
			if(inUse)
				StopVideoCapture();
			else
				StartVideoCapture();
		}

		/// <summary>
		/// Locks the device instance while changing it. Cancelling the reset task keeps its
		/// continuation from issuing a second start. The camera starts only if it is not already
		/// Active, capture is allowed, and privacy and external use are both off.
		/// </summary>
		private void StartCapture()
		{
			if(CaptureDevice != null)
			{
				lock(CaptureDevice)
				{
					//Cancel reset task that stops the capture when we have a error
					if(ResetCameraTask != null) resetTaskCancelationToken.Cancel();
					if(CaptureDevice.CurrentState != CameraStates.Active && AllowVideoCapture && NoPrivacyOrExternal)
						CaptureDevice.Start();
				}
			}
			else
			{
				Logger.Trace("Failed to Start Capture: No capture device", TraceCategory.VideoTrace);
				if(CurrentState == InitializationState.Initialized)
				{
					ReceiveFrame(FrameData.FrameType.NoCameraFound);
				}
				else
				{
					ReceiveFrame(FrameData.FrameType.InitializingCamera);
				}
			}
		}

		/// <summary>
		/// The buffer is disposed here only when nothing subscribes to PictureFrame.
		/// </summary>
		private void CaptureDevice_ReceiveSnapshot(CameraFrameBuffer cameraBuffer)
		{
			if(PictureFrame != null)
				PictureFrame(cameraBuffer);
			else
			{
				cameraBuffer.Dispose();
			}
		}

		/// <summary>
		/// An already stopped device gets no Stop call and no black frame.
		/// </summary>
		private void StopCapture()
		{
			if(CaptureDevice != null && CaptureDevice.CurrentState != CameraStates.Stopped)
			{
				CaptureDevice.Stop();
				ReceiveFrame(FrameData.FrameType.Black);
			}
		}

		/// <summary>
		/// Looks for attributes at least as large as the target. It prefers raw formats, then
		/// MJPGC; within those it takes the highest frame rate and the smallest area. If neither
		/// has one, it falls back to the raw format with the highest frame rate and largest area.
		/// </summary>
		private CameraAttributes ClosestMatch(int inWidth, int inHeight)
		{
			Func<CameraAttributes, bool> frameIsGreaterThanOrEqualToInput = x => x.Width >= inWidth && x.Height >= inHeight;

			IEnumerable<CameraAttributes> closestAspects = null;
			var supported = CaptureDevice.Attributes.Where(CameraInformation.IsAttributeSupported);
			// If nothing passes the normal support check, the check is repeated with its second
			// argument set to true.
			if(supported.Count() == 0)
				supported = CaptureDevice.Attributes.Where(x => CameraInformation.IsAttributeSupported(x, true));

			// Only formats listed in SupportedRawFormats, ordered by format value.
			var supportedAndBestFormat = supported.Where(att => CameraInformation.SupportedRawFormats.Contains(att.VideoFormat)).OrderBy(att => att.VideoFormat);

			// Allow capture resolutions above desired to allow scaling to maintain quality
			if(supportedAndBestFormat.Count(x => frameIsGreaterThanOrEqualToInput(x)) > 0)
			{
				closestAspects = supportedAndBestFormat.Where(x => frameIsGreaterThanOrEqualToInput(x));
			}
			else
			{
				var refinedAspect = supported.Where(att => att.VideoFormat == VideoFormat.MJPGC && frameIsGreaterThanOrEqualToInput(att));
				if(refinedAspect.Count() > 0)
					closestAspects = refinedAspect;
				else
				{
					return (from att in supportedAndBestFormat
									orderby att.FrameRate descending, att.Width * att.Height descending, att.VideoFormat ascending
									select att).FirstOrDefault();
				}
			}

			//Best guess - get the best format & highest frame rate & lowest size that is appropriate
			return (from att in closestAspects
							orderby att.FrameRate descending, att.Width * att.Height ascending, att.VideoFormat ascending
							select att).FirstOrDefault();
		}

		//Static and Local Members

		public static IEnumerable<Camera> GetDevices()
		{
			if(CaptureList == null)
				CaptureList = new MFCameraCapture();
			else
				CaptureList.Refresh();
			return CaptureList.Cameras;
		}

		/// <summary>
		/// Falls back to the first camera when the preferred ID is not listed, which refreshes the
		/// list a second time. With no cameras at all, the stored preference is cleared; otherwise
		/// the chosen camera outputs RGB24.
		/// </summary>
		private Camera GetDevice()
		{
			var selectedDevice = GetDevices().FirstOrDefault(x => x.DeviceID.Equals(LocalDevicePreferences.VideoCaptureDevice));
			if(selectedDevice == null)
				selectedDevice = GetDevices().FirstOrDefault();

			if(selectedDevice == null)
				LocalDevicePreferences.VideoCaptureDevice = string.Empty;
			else
				selectedDevice.OutputFormat = VideoFormat.RGB24;

			return selectedDevice;
		}

		/// <summary>
		/// Returns an empty string when no device is set.
		/// </summary>
		private string DeviceID()
		{
			if(CaptureDevice != null)
				return CaptureDevice.DeviceID;
			return string.Empty;
		}

		/// <summary>
		/// Sends Null frame data Should be larger then any other frame data
		/// </summary>
		private void ReceiveFrame(FrameData.FrameType frameType)
		{
			ReceiveFrame(GetBlackFrameType(), frameType);
		}

		/// <summary>
		/// Pixels are sent first, then the frame type is announced to ShowFrameType subscribers.
		/// </summary>
		private void ReceiveFrame(FrameData data, FrameData.FrameType frameType)
		{
			ReceiveFrame(data.Frame, data.Width, data.Height, ConvertColorSpace(data.Format));
			ShowFrameType?.Invoke(frameType);
		}

		private FrameData GetBlackFrameType()
		{
			if(PropertyManager.CaptureWidescreen.Value)
				return FrameData.BlackWide;
			return FrameData.Black;
		}

		private gardaLia.Engine.ColorSpace ConvertColorSpace(VideoFormat format)
		{
			switch(format)
			{
				case VideoFormat.RGB24:
					return gardaLia.Engine.ColorSpace.RGB24;
				case VideoFormat.YUY2:
					return gardaLia.Engine.ColorSpace.YUV422;
				case VideoFormat.I420:
					return gardaLia.Engine.ColorSpace.COLORSPACE_I420;
				default:
					// Camera frames are RGB24 or YUY2 and placeholder frames I420; any other
					// format throws.
					throw new System.Exception("Invalid Color Space");
			}
		}

		private void ReceiveFrame(IntPtr FrameData, int Width, int Height, gardaLia.Engine.ColorSpace colorSpace)
		{
			NewFrame?.Invoke(FrameData, Width, Height, colorSpace);
		}
		/// <summary>
		/// Frames are dropped unless the manager is Initialized and privacy and external use are
		/// off. While not recording, FrameDelay is reset to the frame rate. Once recording starts
		/// it counts down, so at 30 fps frames 1 to 30 are skipped and frame 31 is the first one
		/// sent to VideoLink, labelled RGB24.
		/// </summary>
		private void CaptureDeviceNewFrame(CameraFrameBuffer buffer)
		{
			//Check if the privacy setting is enabled 
			if(CurrentState == InitializationState.Initialized && NoPrivacyOrExternal)
			{
				var frame = new FrameData();

				if(buffer != null)
				{
					frame.Frame = buffer.GetBuffer();
					frame.Height = buffer.EncodeHeight;
					frame.Width = buffer.EncodeWidth;
					frame.Format = buffer.OutputFormat;
					if(VideoLink.IsRecording())
					{
						if(FrameDelay <= 0)
						{
							VideoLink.SendFrame(frame.Frame, frame.Width, frame.Height, gardaLia.Engine.ColorSpace.RGB24);
						}
						else
						{
							FrameDelay--;
						}
					}
					else
					{
						FrameDelay = buffer.Attributes.FrameRate;
					}
					ReceiveFrame(frame, FrameData.FrameType.Default);
				}
				else
				{
					// A null buffer while the device is in Error shows CameraInUse; any other null
					// buffer shows black.
					if(CaptureDevice.CurrentState == CameraStates.Error)
					{
						ReceiveFrame(FrameData.FrameType.CameraInUse);
						return;
					}

					ReceiveFrame(FrameData.FrameType.Black);
				}
			}
		}

		private long FrameDelay = 30;

		/// <summary>
		/// Sends a non-null encoded buffer, with its byte length, to VideoLink as H264.
		/// </summary>
		private void Encoder_EncodeComplete(CameraFrameBuffer EncodedBuffer)
		{
			if(EncodedBuffer != null)
			{
				VideoLink.SendFrame(EncodedBuffer.GetBuffer(), EncodedBuffer.GetLength(), EncodedBuffer.EncodeWidth, EncodedBuffer.EncodeHeight, SMVideoCodec.H264);
			}
		}

		/// <summary>
		/// Only answers when there is no device, with a placeholder chosen by the initialization
		/// state.
		/// </summary>
		public void RequestFrame()
		{
			if(CaptureDevice == null)
			{
				if(CurrentState == InitializationState.Initialized)
				{
					ReceiveFrame(FrameData.FrameType.NoCameraFound);
				}
				else
				{
					ReceiveFrame(FrameData.FrameType.InitializingCamera);
				}
			}
		}

		/// <summary>
		/// InvokeAsync queues the action at Normal priority and returns without waiting. The
		/// message defaults to the caller's name for tracing.
		/// </summary>
		private DispatcherOperation CaptureThreadInvoke(Action action, [CallerMemberName] string message = "")
		{
			// The constructor waits until the capture thread has set CaptureDispatcher.
			return CaptureDispatcher?.InvokeAsync(() =>
			{
				Logger.Trace("CaptureDispatcher: " + message, TraceCategory.DispatcherTrace);
				action.Invoke();
			});
		}

		/// <summary>
		/// True only when video privacy is off and no external camera use is active.
		/// </summary>
		private bool NoPrivacyOrExternal => !ConferenceManager.GetVideoPrivacy() && !ExternalCameraUse;

		/// <summary>
		/// Shutdown queues the stop first. ApplicationIdle priority lets that Normal-priority work
		/// run before the dispatcher exits and its thread ends.
		/// </summary>
		public void Dispose()
		{
			Shutdown();
			CaptureDispatcher.BeginInvokeShutdown(DispatcherPriority.ApplicationIdle);
			MJPGDecoder.Shutdown();
		}
	}
}
