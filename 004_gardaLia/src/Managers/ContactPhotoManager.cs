/*
 * Keeps one shared photo view model per contact, profile or built-in default icon, and persists
 * their metadata in an XML cache with a backup copy. Photos resolve in stages: a cache entry is
 * created or reused, the core service is asked for a download URL (by image ID, or by batched
 * phone-number lookups from a background thread), the reply lands in an event handler, and a pool
 * task downloads the bytes and hands the bitmap to the dispatcher. Reserved image IDs whose
 * leading bytes are zero mark removed, none, custom, profile-linked or built-in avatar photos, and
 * these are handled locally without downloading. A date of DateTime.MaxValue on an entry marks a
 * photo set or removed locally, which later server refreshes leave alone.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Common;
using gardaLia.Engine;
using gardaLia.Models;
using gardaLia.ViewModels;
using gardaLia.ViewModels.Phonebook;
using gardaLia.Views.Enumerations;

namespace gardaLia.Managers
{
  public class ContactPhotoManager
  {
		/// <summary>
		/// Carries one download job: the target view model, the resolved URL once known, the
		/// request time used as a fallback date, and a callback that writes the final image ID back
		/// to the contact.
		/// </summary>
		private class PhotoRequestTaskParamaters
		{
			public PhotoRequestTaskParamaters(PhotoVM Photo, string ItemID, DateTime Time)
			{
				this.Photo = Photo;
				this.Time = Time;
				// The callback looks the contact up again by ID at run time, so it does nothing
				// when ItemID is empty or the contact no longer exists.
				UpdateCallback = delegate(string newImageID)
				{
					if (!string.IsNullOrEmpty(ItemID))
					{
						CallListItem contact = CoreService.GetContact(ItemID);
						if (contact != null)
						{
							ContactPhotoManager.Instance.PhotoRetrieve(contact, newImageID);
						}
					}
				};
			}

			public PhotoRequestTaskParamaters(Uri ImageURI, PhotoVM Photo, string ItemID, DateTime Time)
				: this(Photo, ItemID, Time)
			{
				this.ImageURI = ImageURI;
			}

			public Action<string> UpdateCallback;

			public DateTime Time;

			public PhotoVM Photo;

			public Uri ImageURI;
		}

		private enum PhotoState
		{
			Normal,
			EndPoint,
			Avatar,
			Custom
		}

		private System.Threading.Tasks.TaskFactory Factory;

		/// <summary>
		/// Keys are the negative built-in IDs; the constructor seeds the lookup with one icon per
		/// key under the key's string form, for example "-8" gets the flower icon.
		/// </summary>
		public static readonly Dictionary<int, IconTypes> DefaultContactIcons = new Dictionary<int, IconTypes>
		{
			{ -1, IconTypes.Pro },
			{ -3, IconTypes.Mr },
			{ -5, IconTypes.Mr },
			{ -9, IconTypes.Mr },
			{ -4, IconTypes.Run },
			{ -6, IconTypes.Pro },
			{ -7, IconTypes.Pro },
			{ -8, IconTypes.Flower }
		};

		private object SaveLock = new object();

		private static XmlSerializer PhotoSerializer = new XmlSerializer(typeof(PhotoCache));

		private PhotoCache LocalCache;

		private object ProfilePhotoLookUpLock = new object();

		/// <summary>
		/// Static and shared by all callers, keyed by PublicID: a contact's ItemId string, the core
		/// user ID for the profile, or a negative default-icon key.
		/// </summary>
		private static ConcurrentDictionary<string, PhotoVM> ContactPhotoLookup = new ConcurrentDictionary<string, PhotoVM>();

		private Dictionary<string, CallListItem> ContactLookup = new Dictionary<string, CallListItem>();

		private Task PhoneRequestTask;

		private CancellationTokenSource CancelPhoneRequest = new CancellationTokenSource();

		/// <summary>
		/// Phone numbers waiting for a URL lookup; producers add under PhoneLock and the background
		/// thread swaps the whole set out in PhoneRequests.
		/// </summary>
		private HashSet<string> ThreadSafePhone = new HashSet<string>();

		private object PhoneLock = new object();

		/// <summary>
		/// Refreshed on every enqueue as well as after each batch, so the background thread waits
		/// for a quiet gap before sending.
		/// </summary>
		private DateTime LastPhoneUpdate = DateTime.MinValue;

		internal static ContactPhotoManager Instance
		{
			get
			{
				return instance;
			}
		}

		private object RequestIDLock = new object();

		/// <summary>
		/// Pending image-ID lookups keyed by the core service's request ID as a string; entries are
		/// removed when the matching reply arrives.
		/// </summary>
		private Dictionary<string, PhotoRequestTaskParamaters> PhotoRequest = new Dictionary<string, PhotoRequestTaskParamaters>();

		/// <summary>
		/// These IDs and the Hex values below pair up: CheckEndpointImageID reduces a GUID to its
		/// low bits, so for CustomID bytes 14 and 15 are 0x10 and 0x00, giving 0x1000 = 4096 =
		/// CustomHex1.
		/// </summary>
		private static Guid RemoveID = new Guid("00000000-0000-0000-0000-000000000000");

		private static Guid NoneID = new Guid("00000000-0000-0000-0000-000000000001");

		private static Guid CustomID = new Guid("00000000-0000-0000-0000-000000001000");

		private static Guid IOSCustomID = new Guid("00000000-0000-0000-0000-000000001001");

		private static Guid ProfilePhotoID = new Guid("00000000-0000-0000-0000-000000001002");

		private static long RemoveHex = 0L;

		private static long NoneHex = 1L;

		private static long CustomHex1 = 4096L;

		private static long CustomHex2 = 4097L;

		private static long ProfileHex = 4098L;

		public static readonly PhotoVM SilhouetteIcon = new PhotoVM(ViewModels.IconSettingsVM.Silhouette, "UnknownImageID");

		/// <summary>
		/// Built by the static initializer, so the first use of Instance loads the cache files,
		/// subscribes to core events and starts the phone request thread.
		/// </summary>
		private static readonly ContactPhotoManager instance = new ContactPhotoManager();

		internal void Initialize()
		{
			Logger.Trace("ContactPhotoManager.Instance.Initialize()", TraceCategory.Application);
		}

		internal ContactPhotoManager()
		{
			// Tries the main cache, then the backup; a new empty cache is made only when both
			// fail, and the result is saved whenever the main file could not be read.
			string text = Path.Combine(AppUtils.AppDataFolder, "photoData.xml");
			string filename = Path.Combine(AppUtils.AppDataFolder, "backupPhotoData.xml");
			if (!LoadFile(text))
			{
				if (!LoadFile(filename))
				{
					LocalCache = new PhotoCache();
				}
				Save();
			}
			// Entries are wrapped in view models and registered once per PublicID;
			// SetAndCheckEndPointImageID applies reserved avatar or silhouette images straight
			// away.
			foreach (PhotoData datum in LocalCache.Data)
			{
				if (datum.PublicID != null && !ContactPhotoLookup.ContainsKey(datum.PublicID))
				{
					PhotoVM photoVM = new PhotoVM(datum);
					SetAndCheckEndPointImageID(photoVM, datum.Date, datum.ImageID);
					ContactPhotoLookup.TryAdd(datum.PublicID, photoVM);
				}
			}
			// The default icons are added after the cached entries; LoadFile already drops
			// negative PublicIDs, so these keys are free and TryAdd succeeds.
			ContactPhotoLookup.TryAdd((-1).ToString(), new PhotoVM(new IconSettingsVM(DefaultContactIcons[-1], "ThemeHighlightWindowTextBrush", "ControlBrush", "LogoBackgroundBrush"), (-1).ToString()));
			ContactPhotoLookup.TryAdd((-3).ToString(), new PhotoVM(new IconSettingsVM(DefaultContactIcons[-3], "ThemeHighlightWindowTextBrush", "ControlBrush", "Transparent"), (-3).ToString()));
			ContactPhotoLookup.TryAdd((-5).ToString(), new PhotoVM(new IconSettingsVM(DefaultContactIcons[-5], "ThemeHighlightWindowTextBrush", "ControlBrush", "Transparent"), (-5).ToString()));
			ContactPhotoLookup.TryAdd((-9).ToString(), new PhotoVM(new IconSettingsVM(DefaultContactIcons[-9], "ThemeHighlightWindowTextBrush", "ControlBrush", "Transparent"), (-9).ToString()));
			ContactPhotoLookup.TryAdd((-4).ToString(), new PhotoVM(new IconSettingsVM(DefaultContactIcons[-4], "BrushWhite", "Transparent", "Transparent"), (-4).ToString()));
			ContactPhotoLookup.TryAdd((-6).ToString(), new PhotoVM(new IconSettingsVM(DefaultContactIcons[-6], "ThemeHighlightWindowTextBrush", "ControlBrush", "LogoBackgroundBrush"), (-6).ToString()));
			ContactPhotoLookup.TryAdd((-7).ToString(), new PhotoVM(new IconSettingsVM(DefaultContactIcons[-7], "ThemeHighlightWindowTextBrush", "ControlBrush", "LogoBackgroundBrush"), (-7).ToString()));
			IconSettingsVM settings = new IconSettingsVM(DefaultContactIcons[-8], "ThemeHighlightWindowTextBrush", "ControlBrush", "Transparent");
			settings.HighContrastIconType = IconTypes.FlowerMan;
			ContactPhotoLookup.TryAdd((-8).ToString(), new PhotoVM(settings, (-8).ToString()));

			CoreService.ImageURLDownloadGet += CoreService_ImageURLDownloadGet;
			CoreService.RingGroupMembersChanged += CoreService_RingGroupMembersChanged;

			Factory = new System.Threading.Tasks.TaskFactory();
			// The loop runs until Shutdown cancels the token; the token passed here only stops the
			// task from starting if it is already cancelled.
			PhoneRequestTask = Factory.StartNew(PhoneRequestThread, CancelPhoneRequest.Token);
		}

		private bool LoadFile(string filename)
		{
			try
			{
				// OpenOrCreate makes an empty file when none exists; deserializing it throws, so
				// the method returns false and the caller moves to the backup.
				using (FileStream fS = new FileStream(filename, FileMode.OpenOrCreate))
				{
					LocalCache = (PhotoCache)PhotoSerializer.Deserialize(fS);
					List<PhotoData> list = new List<PhotoData>();
					foreach (PhotoData datum in LocalCache.Data)
					{
						// Drops entries with no PublicID or blank ImageID, plus any whose PublicID
						// parses as a negative number, so stale copies of the built-in icons never
						// shadow the seeded defaults.
						if (datum.PublicID == null || string.IsNullOrWhiteSpace(datum.ImageID))
						{
							list.Add(datum);
							continue;
						}
						int result;
						if (Int32.TryParse(datum.PublicID, out result) && result < 0)
						{
							list.Add(datum);
						}
					}
					foreach (PhotoData item in list)
					{
						LocalCache.Data.Remove(item);
					}
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Copies the current file to the backup before overwriting it; if writing fails, the
		/// backup is copied back so the main file is never left half written.
		/// </summary>
		private bool Save()
		{
			lock (SaveLock)
			{
				string text = Path.Combine(AppUtils.AppDataFolder, "photoData.xml");
				string text2 = Path.Combine(AppUtils.AppDataFolder, "backupPhotoData.xml");
				try
				{
					if (File.Exists(text))
					{
						File.Copy(text, text2, true);
					}
				}
				catch (Exception)
				{
				}
				try
				{
					using (FileStream stream = new FileStream(text, FileMode.Create))
					{
						PhotoSerializer.Serialize(stream, LocalCache);
					}
					return true;
				}
				catch (Exception)
				{
					if (File.Exists(text2))
					{
						File.Copy(text2, text, true);
					}
					return false;
				}
			}
		}


		/// <summary>
		/// Subscribes a one-shot handler that fires for the first reply about RequestNumber and
		/// passes the first well-formed URL, or null, to URLSetter, then queues the number for the
		/// background thread.
		/// </summary>
		internal void GetTemporaryPhotoURL(string RequestNumber, Action<Uri> URLSetter)
		{
			if (URLSetter != null)
			{
				ImageDownload URLGetNumber = null;
				URLGetNumber = delegate(uint ID, string imageID, string phoneNumber, string date, string URL1, string URL2)
				{
					if (phoneNumber == RequestNumber)
					{
						URLSetter(PickURI(URL1, URL2));
						CoreService.ImageURLDownloadGet -= URLGetNumber;
					}
				};
				CoreService.ImageURLDownloadGet += URLGetNumber;
				AddPhoneNumberRequest(RequestNumber);
			}
		}

		/// <summary>
		/// Returns the silhouette when logged out or no info is given; otherwise the profile photo
		/// is looked up under the core user ID, which may start a download.
		/// </summary>
		internal PhotoVM GetPhoto(UserAccountInfo Info)
		{
			lock (ProfilePhotoLookUpLock)
			{
				if (!CoreService.LoggedIn || Info == null)
				{
					return SilhouetteIcon;
				}
				return GetPhoto(CoreServicesModel.CoreUserID, Info.ImageID, Info.ImageDate);
			}
		}

		/// <summary>
		/// For one of the user's own numbers that has no entry yet, a new entry is built on the
		/// dispatcher that reuses the profile photo's file; other new contacts get an empty entry
		/// and a phone lookup through UpdateImageID; known contacts go through the refresh checks
		/// in GetPhoto(string, ...).
		/// </summary>
		internal async Task<PhotoVM> GetPhoto(CallListItem info)
		{
			CallListItem Info = info;
			string PublicKey = Info.ItemId.ToString();
			if (CoreServicesModel.IsOneOfMyNumbers(Info.DialString) && !ContactPhotoLookup.ContainsKey(PublicKey))
			{
				return await App.Current.Dispatcher.InvokeAsync(delegate
				{
					PhotoVM photo = GetPhoto(CoreServicesModel.UserAccountInfo);
					PhotoData photoData = new PhotoData
					{
						ImageID = Info.ImageId,
						PublicID = PublicKey,
						Date = DateTime.MinValue,
						Filename = photo.Filename
					};
					PhotoVM newPhoto = new PhotoVM(photoData);
					LocalCache.Data.Add(photoData);
					ContactPhotoLookup.TryAdd(PublicKey, newPhoto);
					Save();
					return newPhoto;
				});
			}
			if (!ContactPhotoLookup.ContainsKey(PublicKey))
			{
				// Reached only when the own-number entry was added between the two checks above;
				// the profile photo is returned without making a contact entry.
				if (CoreServicesModel.IsOneOfMyNumbers(Info.DialString))
				{
					return GetPhoto(CoreServicesModel.UserAccountInfo);
				}
				PhotoData photoData2 = new PhotoData
				{
					ImageID = Info.ImageId,
					PublicID = PublicKey,
					Date = DateTime.MinValue,
					Filename = string.Empty
				};
				PhotoVM photoVM = new PhotoVM(photoData2);
				LocalCache.Data.Add(photoData2);
				ContactPhotoLookup.TryAdd(PublicKey, photoVM);
				UpdateImageID(Info);
				return photoVM;
			}
			return GetPhoto(PublicKey, Info.ImageId, Info.ImageDate);
		}

		/// <summary>
		/// Looks up a contact's photo URL by trying its phone numbers in turn (home, then work,
		/// then mobile) until one gives a URL. Non-contacts and core versions 3 and older are
		/// skipped, and reserved image IDs are handled by SetAndCheckEndPointImageID without any
		/// lookup.
		/// </summary>
		internal void UpdateImageID(CallListItem Info)
		{
			if (Info.Type != CallListType.Contact || CoreService.CoreVersion.Major <= 3)
			{
				return;
			}
			string Key = Info.ItemId.ToString();
			PhotoVM CurrentPhoto = null;
			if (ContactPhotoLookup.ContainsKey(Key))
			{
				CurrentPhoto = ContactPhotoLookup[Key];
			}
			if (CurrentPhoto != null)
			{
				if (SetAndCheckEndPointImageID(CurrentPhoto, Info.ImageDate, Info.ImageId))
				{
					return;
				}
			}
			else
			{
				PhotoData photoData = new PhotoData
				{
					ImageID = Info.ImageId,
					PublicID = Key,
					Date = DateTime.MinValue,
					Filename = string.Empty
				};
				CurrentPhoto = new PhotoVM(photoData);
				LocalCache.Data.Add(photoData);
				ContactPhotoLookup.TryAdd(Key, CurrentPhoto);
			}
			string PhoneHome = Info.PhoneNumberGet(PhoneNumberType.Home);
			string PhoneMobile = Info.PhoneNumberGet(PhoneNumberType.Mobile);
			string PhoneWork = Info.PhoneNumberGet(PhoneNumberType.Work);
			string RequestNumber = null;
			ImageDownload URLGetNumber = null;
			// Each call returns the next non-blank number and blanks it, so every number is tried
			// at most once; an empty result means the list is used up.
			Func<string> NumberGet = delegate
			{
				string result = string.Empty;
				if (!string.IsNullOrWhiteSpace(PhoneHome))
				{
					result = PhoneHome;
					PhoneHome = string.Empty;
				}
				else if (!string.IsNullOrWhiteSpace(PhoneWork))
				{
					result = PhoneWork;
					PhoneWork = string.Empty;
				}
				else if (!string.IsNullOrWhiteSpace(PhoneMobile))
				{
					result = PhoneMobile;
					PhoneMobile = string.Empty;
				}
				return result;
			};
			URLGetNumber = delegate(uint ID, string imageID, string phoneNumber, string date, string URL1, string URL2)
			{
				// Replies for other numbers are ignored, because the same event carries the
				// results of every phone lookup.
				if (phoneNumber == RequestNumber)
				{
					Uri uri = PickURI(URL1, URL2);
					if (uri == null)
					{
						// Moves to the next number; a number that ConferenceManager cannot
						// reformat is skipped at once, and the handler returns after the first one
						// that was queued and waits for its reply.
						while (true)
						{
							RequestNumber = NumberGet();
							if (string.IsNullOrWhiteSpace(RequestNumber))
							{
								break;
							}
							if (AddPhoneNumberRequest(RequestNumber))
							{
								return;
							}
						}
						// With no numbers left the contact is marked as having no photo, unless
						// its date is MaxValue because a photo was set or removed locally.
						if (CurrentPhoto.Date != DateTime.MaxValue)
						{
							CurrentPhoto.ImageID = NoneID.ToString();
							PhotoRetrieve(Info, NoneID.ToString());
							if (DateTime.TryParse(date, out var result2))
							{
								CurrentPhoto.Date = result2;
							}
							CurrentPhoto.Filename = string.Empty;
							CurrentPhoto.VectorIcon = ViewModels.IconSettingsVM.Silhouette;
						}
						CoreService.ImageURLDownloadGet -= URLGetNumber;
					}
					else
					{
						CoreService.ImageURLDownloadGet -= URLGetNumber;
						if (!DateTime.TryParse(date, out var result4))
						{
							result4 = DateTime.MinValue;
						}
						// Downloads only when the server's image ID differs or its date is newer;
						// an unparsable date counts as MinValue and so never looks newer.
						if (CurrentPhoto == null || CurrentPhoto.ImageID != imageID || CurrentPhoto.Date < result4)
						{
							GetPhoto(Info, imageID, result4, uri);
						}
					}
				}
			};
			// Seeds RequestNumber with a fresh GUID and calls the handler directly with that
			// value; it matches and has no URL, which starts the walk through the phone numbers.
			RequestNumber = Guid.NewGuid().ToString();
			CoreService.ImageURLDownloadGet += URLGetNumber;
			URLGetNumber(0u, null, RequestNumber, null, null, null);
		}

		/// <summary>
		/// Writes a changed image ID back to the contact and saves it; a null ID or an equal one
		/// leaves the contact untouched.
		/// </summary>
		private void PhotoRetrieve(CallListItem item, string ImageID)
		{
			if (ImageID != null && item.ImageId.CompareTo(ImageID) != 0)
			{
				item.ImageId = ImageID;
				CoreServicesModel.SaveCallListItem(item, false);
			}
		}

		/// <summary>
		/// Used when the URL is already known: a new entry starts its download at once; an existing
		/// one is refreshed when its date changed (unless MaxValue), it is dirty, or the image ID
		/// differs, and only if no pending ID lookup already targets it.
		/// </summary>
		private PhotoVM GetPhoto(CallListItem CallItem, string ImageID, DateTime ImageDate, Uri URL)
		{
			string text = CallItem.ItemId.ToString();
			if (!ContactPhotoLookup.ContainsKey(text))
			{
				PhotoData photoData = new PhotoData
				{
					PublicID = text,
					ImageID = ImageID,
					Date = ImageDate
				};
				LocalCache.Data.Add(photoData);
				PhotoVM photoVM = new PhotoVM(photoData);
				if (ContactPhotoLookup.TryAdd(text, photoVM))
				{
					PhotoRequestTaskParamaters photoRequestTaskParamaters = new PhotoRequestTaskParamaters(URL, photoVM, text, ImageDate);
					Factory.StartNew(ImageDownloadTask, photoRequestTaskParamaters);
				}
				return photoVM;
			}
			PhotoVM replacementPhoto = ContactPhotoLookup[text];
			if ((!replacementPhoto.Date.Equals(DateTime.MaxValue) && !replacementPhoto.Date.Equals(ImageDate)) || replacementPhoto.Dirty || replacementPhoto.ImageID != ImageID)
			{
				lock (RequestIDLock)
				{
					// Any pending ID lookup for this photo means a download will follow, so a
					// second job is not started.
					if (PhotoRequest.Where((KeyValuePair<string, PhotoRequestTaskParamaters> a) => a.Value.Photo.Equals(replacementPhoto)).Count() == 0)
					{
						PhotoRequestTaskParamaters photoRequestTaskParamaters2 = new PhotoRequestTaskParamaters(URL, replacementPhoto, text, ImageDate);
						replacementPhoto.ImageID = ImageID;
						replacementPhoto.Date = ImageDate;
						PhotoRetrieve(CallItem, replacementPhoto.ImageID);
						Factory.StartNew(ImageDownloadTask, photoRequestTaskParamaters2);
					}
				}
			}
			return replacementPhoto;
		}

		/// <summary>
		/// Blank image IDs become NoneID before the request. New entries always request a URL by
		/// image ID; existing ones only when the date changed and is not MaxValue, or when Dirty is
		/// set. The reply is matched by request ID in CoreService_ImageURLDownloadGet.
		/// </summary>
		private PhotoVM GetPhoto(string PublicID, string ImageID, DateTime ImageDate)
		{
			if (string.IsNullOrWhiteSpace(ImageID))
			{
				ImageID = NoneID.ToString();
			}
			if (!ContactPhotoLookup.ContainsKey(PublicID))
			{
				PhotoData data = new PhotoData
				{
					PublicID = PublicID,
					ImageID = ImageID,
					Date = ImageDate
				};
				LocalCache.Data.Add(data);
				PhotoVM photoVM = new PhotoVM(data);
				lock (RequestIDLock)
				{
					CoreService.ImageDownloadURLGetImageID(ImageID, out var RequestID);
					PhotoRequest.Add(RequestID.ToString(), new PhotoRequestTaskParamaters(photoVM, PublicID, ImageDate));
				}
				ContactPhotoLookup.TryAdd(PublicID, photoVM);
				return photoVM;
			}
			PhotoVM replacementPhoto = ContactPhotoLookup[PublicID];
			if ((!replacementPhoto.Date.Equals(ImageDate) && !replacementPhoto.Date.Equals(DateTime.MaxValue)) || replacementPhoto.Dirty)
			{
				lock (RequestIDLock)
				{
					if (PhotoRequest.Where((KeyValuePair<string, PhotoRequestTaskParamaters> a) => a.Value.Photo.Equals(replacementPhoto)).Count() == 0)
					{
						CoreService.ImageDownloadURLGetImageID(ImageID, out var RequestID2);
						PhotoRequest.Add(RequestID2.ToString(), new PhotoRequestTaskParamaters(replacementPhoto, PublicID, ImageDate));
					}
				}
			}
			return replacementPhoto;
		}

		/// <summary>
		/// Swaps in a new set instead of clearing, so callers adding numbers under the lock never
		/// touch the list being sent.
		/// </summary>
		private List<string> PhoneRequests()
		{
			lock (PhoneLock)
			{
				List<string> result = new List<string>(ThreadSafePhone);
				ThreadSafePhone = new HashSet<string>();
				return result;
			}
		}

		private void PhoneRequestThread()
		{
			Thread.CurrentThread.Name = "Phone Request Thread";
			while (!CancelPhoneRequest.IsCancellationRequested)
			{
				// 1,000,000 ticks is 0.1 s, so a batch is sent only after a tenth of a second with
				// no new numbers and only while logged in.
				if (CoreService.LoggedIn && (DateTime.Now.Ticks - LastPhoneUpdate.Ticks > 1000000L) && (ThreadSafePhone.Count > 0))
				{
					List<string> list = PhoneRequests();
					int count = list.Count();
					int i;
					// Sends at most 20 numbers per call with a 500 ms pause between calls; 45
					// numbers go out as 0–19, 20–39 and 40–44.
					for (i = 0; i < count && !CancelPhoneRequest.IsCancellationRequested; i += 20)
					{
						CoreService.ImageDownloadURLGetPhone((i + 20 < count) ? list.GetRange(i, 20) : list.GetRange(i, count - i), out var _);
						Thread.Sleep(500);
					}
					LastPhoneUpdate = DateTime.Now;
				}
				else
				{
					Thread.Sleep(500);
				}
			}
		}

		/// <summary>
		/// Returns false when the number cannot be reformatted, which UpdateImageID takes as a sign
		/// to try the next number.
		/// </summary>
		private bool AddPhoneNumberRequest(string PhoneNumber)
		{
			LastPhoneUpdate = DateTime.Now;
			if (ConferenceManager.PhoneNumberReformat(PhoneNumber, out var Result))
			{
				lock (PhoneLock)
				{
					ThreadSafePhone.Add(Result);
				}
				return true;
			}
			return false;
		}

		internal void Unintialize()
		{
			Save();
		}

		/// <summary>
		/// Stops the phone thread and waits for it, which can take up to one sleep of 500 ms,
		/// before saving the cache.
		/// </summary>
		internal void Shutdown()
		{
			CancelPhoneRequest.Cancel();
			PhoneRequestTask.Wait();
			Save();
		}

		/// <summary>
		/// Matches a reply first by request ID, then by phone number; unmatched replies, such as
		/// the phone lookups handled by per-request delegates, return here. A reply without image
		/// ID and URLs leaves the photo unchanged, otherwise its date (or the request time), image
		/// ID and URL are set and a download task starts.
		/// </summary>
		private void CoreService_ImageURLDownloadGet(uint responseID, string imageID, string phoneNumber, string date, string Url1, string Url2)
		{
			lock (RequestIDLock)
			{
				PhotoRequestTaskParamaters value;
				string key = responseID.ToString();
				if (PhotoRequest.ContainsKey(key))
				{
					value = PhotoRequest[key];
					PhotoRequest.Remove(key);
				}
				else
				{
					if (!PhotoRequest.ContainsKey(phoneNumber))
					{
						return;
					}
					value = PhotoRequest[phoneNumber];
					PhotoRequest.Remove(phoneNumber);
				}
				if ((string.IsNullOrWhiteSpace(imageID) && string.IsNullOrWhiteSpace(Url1) && string.IsNullOrWhiteSpace(Url2)) || value.Photo == null)
				{
					return;
				}
				if (DateTime.TryParse(date, out var result))
				{
					value.Photo.Date = result;
				}
				else
				{
					value.Photo.Date = value.Time;
				}
				value.Photo.ImageID = imageID;
				value.ImageURI = PickURI(Url1, Url2);
				Factory.StartNew(ImageDownloadTask, value);
			}
		}

		/// <summary>
		/// For each number added to or removed from a ring group, the matching contact's photo is
		/// refreshed: removed photos stay removed, custom photos are kept, and others are rebuilt
		/// through RestoreContactPhoto.
		/// </summary>
		private async void CoreService_RingGroupMembersChanged(List<string> addedItems, List<string> removedItems)
		{
			IEnumerable<string> numbers = addedItems.Union(removedItems);
			foreach (string number in numbers)
			{
				CallListItem Info = CallListManager.Instance.ContactList.FindMatchingNumber(number);
				if (Info != null)
				{
					PhotoVM Photo = await GetPhoto(Info);
					if (Photo.ImageID == RemoveID.ToString())
					{
						RemoveContactPhoto(Info);
					}
					else if (Photo.ImageID != CustomID.ToString())
					{
						RestoreContactPhoto(Info);
					}
				}
			}
		}

		/// <summary>
		/// Returns true only for GUIDs whose first six bytes are zero and whose OR-combined bytes
		/// 8–15 are below 65535, and gives those low bits back; for NoneID the result is true with
		/// LowBits 1.
		/// </summary>
		private bool CheckEndpointImageID(string ImageId, out long LowBits)
		{
			if (Guid.TryParse(ImageId, out var result))
			{
				byte[] array = result.ToByteArray();
				long num = array[8] << 24 | array[9] << 16 | array[10] << 8 | array[11] | array[12] << 24 | array[13] << 16 | array[14] << 8 | array[15];
				long num2 = array[0] << 24 | array[1] << 16 | array[2] << 8 | array[3] | array[4] << 24 | array[5] << 16;
				LowBits = num;
				return (num2 == 0L) && (num < 65535L);
			}
			LowBits = 0L;
			return false;
		}

		/// <summary>
		/// Returns true when the image ID is reserved and needs no download. NoneID does not count.
		/// Profile links are left alone, as are locally fixed photos unless the ID is the remove
		/// ID. Avatar IDs get a bundled avatar image, and all other reserved IDs get the
		/// silhouette.
		/// </summary>
		private bool SetAndCheckEndPointImageID(PhotoVM Photo, DateTime ImageDate, string ImageId)
		{
			if (CheckEndpointImageID(ImageId, out var LowBits) && LowBits != NoneHex)
			{
				if (LowBits == ProfileHex)
				{
					return true;
				}
				if (LowBits != RemoveHex && Photo.Date.Equals(DateTime.MaxValue))
				{
					return true;
				}
				// The low bits are printed in hex and read back as decimal: 0x25 gives "25", which
				// lies in 10–65 and picks Avatars\25-1.jpg, while 0x1A gives "1A", fails to parse
				// and falls through to the silhouette.
				string AvatarID = $"{LowBits:X}";
				if (Int64.TryParse(AvatarID, out var result) && result <= 65 && result >= 10)
				{
					if (Photo != null)
					{
						Photo.Date = ImageDate;
						Photo.ImageID = ImageId;
						App.Current.Dispatcher.BeginInvoke(new Action(delegate
						{
							Photo.Photo = ImageUtilities.ImageSourceFromResourceKey($"Avatars\\{AvatarID}-1.jpg");
						}), null);
					}
					return true;
				}
				if (Photo != null)
				{
					Photo.Date = ImageDate;
					Photo.ImageID = ImageId;
					App.Current.Dispatcher.BeginInvoke(new Action(delegate
					{
						Photo.VectorIcon = ViewModels.IconSettingsVM.Silhouette;
					}), null);
				}
				return true;
			}
			return false;
		}


		/// <summary>
		/// Returns the first URL that is a well-formed absolute URI, or null if neither is.
		/// </summary>
		private Uri PickURI(string Url1, string Url2)
		{
			if (Uri.IsWellFormedUriString(Url1, UriKind.Absolute))
			{
				return new Uri(Url1);
			}
			if (Uri.IsWellFormedUriString(Url2, UriKind.Absolute))
			{
				return new Uri(Url2);
			}
			return null;
		}

		/// <summary>
		/// Runs on a pool thread. With no URI the photo becomes the silhouette; otherwise the
		/// response is read fully into memory, and the dispatcher decodes it, freezes the bitmap so
		/// it can be shared across threads, and writes the bytes to a file named after the
		/// PublicID.
		/// </summary>
		private void ImageDownloadTask(object param)
		{
			if (!(param is PhotoRequestTaskParamaters PhotoRequest))
			{
				throw new ArgumentException();
			}
			// Cleared before downloading so the refresh checks in GetPhoto stop asking for this
			// photo again.
			PhotoRequest.Photo.Dirty = false;
			if (PhotoRequest.ImageURI == null)
			{
				PhotoRequest.Photo.Filename = null;
				App.Current.Dispatcher.BeginInvoke(new Action<PhotoVM>(SetToSilhouette), PhotoRequest.Photo);
			}
			else
			{
				try
				{
					WebRequest webRequest = WebRequest.Create(PhotoRequest.ImageURI);
					webRequest.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
					using (WebResponse webResponse = webRequest.GetResponse())
					{
						using (Stream stream = webResponse.GetResponseStream())
						{
							string filename = Path.Combine(AppUtils.ContactPhotoFolder, PhotoRequest.Photo.PublicID);
							PhotoRequest.Photo.Filename = filename;
							MemoryStream HoldBuffer = new MemoryStream();
							stream.CopyTo(HoldBuffer);
							App.Current.Dispatcher.BeginInvoke(new Action(() =>
							 {
								 try
								 {
									 BitmapImage bitmapImage = new BitmapImage();
									 bitmapImage.BeginInit();
									 bitmapImage.StreamSource = new MemoryStream(HoldBuffer.ToArray());
									 bitmapImage.EndInit();
									 bitmapImage.Freeze();
									 PhotoRequest.Photo.Photo = bitmapImage;
									 HoldBuffer.Position = 0L;
									 FileStream fileStream = new FileStream(filename, FileMode.Create);
									 HoldBuffer.CopyTo(fileStream);
									 fileStream.Close();
									 HoldBuffer.Close();
								 }
								 catch (Exception)
								 {
									 PhotoRequest.Photo.Filename = null;
									 SetToSilhouette(PhotoRequest.Photo);
								 }
								 // When the profile photo changes, every contact linked to it and
								 // every ring group row is refreshed too.
								 if (PhotoRequest.Photo.PublicID == CoreServicesModel.CoreUserID)
								 {
									 UpdateProfileChildren(PhotoRequest.Photo);
								 }
							 }), null);
						}
					}
				}
				catch (WebException)
				{
					PhotoRequest.Photo.Filename = null;
					App.Current.Dispatcher.BeginInvoke(new Action<PhotoVM>(SetToSilhouette), PhotoRequest.Photo);
				}
			}
			// Runs on the worker right after the dispatcher work is queued, so the contact's image
			// ID may be saved before the bitmap is decoded.
			if (PhotoRequest.UpdateCallback != null)
			{
				PhotoRequest.UpdateCallback(PhotoRequest.Photo.ImageID);
			}
		}

		/// <summary>
		/// Encodes the image as JPEG and asks the core service for upload URLs; the one-shot
		/// callback tries the first URL and uses the second only if that fails, then on success
		/// records the new profile image ID and reloads the profile photo.
		/// </summary>
		internal bool UploadProfilePhoto(BitmapSource Photo)
		{
			uint RequestID = 0u;
			JpegBitmapEncoder jpegBitmapEncoder = new JpegBitmapEncoder();
			jpegBitmapEncoder.Frames.Add(BitmapFrame.Create(Photo));
			MemoryStream memoryStream = new MemoryStream();
			jpegBitmapEncoder.Save(memoryStream);
			byte[] Data = memoryStream.ToArray();
			ImageUpload CallBack = null;
			CallBack = delegate(uint id, string ImageID, string UploadUri1, string UploadUri2)
			{
				if (id == RequestID)
				{
					if (UploadWithURI(Data, UploadUri1, ImageID) || UploadWithURI(Data, UploadUri2, ImageID))
					{
						CoreService.SetProfilePhotoID(ImageID);
						RestoreProfilePhoto();
					}
					CoreService.ImageURLUploadGet -= CallBack;
				}
			};
			CoreService.ImageURLUploadGet += CallBack;
			// RequestID is captured by the callback, so the value written here is the one the
			// reply is compared against.
			CoreService.ImageUploadURLGet(out RequestID);
			return true;
		}

		/// <summary>
		/// Entries whose image ID is the profile link share the user's bitmap, entries with no
		/// image ID or NoneID get the silhouette, and each ring group's local number, description
		/// and toll-free number are refreshed in the contact list.
		/// </summary>
		private void UpdateProfileChildren(PhotoVM userPhoto)
		{
			foreach (PhotoVM current in ContactPhotoLookup.Values)
			{
				if (ProfilePhotoID.ToString().Equals(current.ImageID))
				{
					current.Photo = userPhoto.Photo;
				}
				else if (string.IsNullOrWhiteSpace(current.ImageID) || current.ImageID.Equals(NoneID.ToString()))
				{
					SetToSilhouette(current);
				}
			}

			foreach (RingGroupInfo item in CoreServicesModel.RingGroupItemsGet())
			{
				((BaseCallListVM)CallListManager.Instance.ContactList).Update(item.LocalNumber);
				((BaseCallListVM)CallListManager.Instance.ContactList).Update(item.Description);
				((BaseCallListVM)CallListManager.Instance.ContactList).Update(item.TollFreeNumber);
			}
		}

		/// <summary>
		/// Sends the JPEG as a single multipart form part named after the image ID; success needs a
		/// response body that reads "ok" in any case after trimming, and any exception returns
		/// false.
		/// </summary>
		private bool UploadWithURI(byte[] BinaryData, string uri, string ImageID)
		{
			try
			{
				string text = Guid.NewGuid().ToString();
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("--" + text);
				stringBuilder.AppendFormat("Content-Disposition: form-data;  name=\"{0}\"; filename=\"{1}\";", ImageID, ImageID);
				stringBuilder.AppendLine();
				stringBuilder.AppendLine("Content-Type: image/jpeg");
				stringBuilder.AppendLine();
				byte[] bytes = Encoding.UTF8.GetBytes(stringBuilder.ToString());
				byte[] bytes2 = Encoding.UTF8.GetBytes("\r\n--" + text + "--\r\n");
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
				httpWebRequest.SendChunked = true;
				httpWebRequest.AllowWriteStreamBuffering = true;
				httpWebRequest.ContentType = "multipart/form-data; boundary=" + text;
				// The length must equal the bytes written below: header, image data and closing
				// boundary.
				httpWebRequest.ContentLength = bytes.Length + BinaryData.Length + bytes2.Length;
				httpWebRequest.Method = "POST";
				using (Stream requestStream = httpWebRequest.GetRequestStream())
				{
					requestStream.Write(bytes, 0, bytes.Length);
					requestStream.Write(BinaryData, 0, BinaryData.Length);
					requestStream.Write(bytes2, 0, bytes2.Length);
					requestStream.Close();
					using (WebResponse webResponse = httpWebRequest.GetResponse())
					{
						if (webResponse != null && new StreamReader(webResponse.GetResponseStream()).ReadToEnd().Trim().ToLower() == "ok")
						{
							return true;
						}
						return false;
					}
				}
			}
			catch (WebException)
			{
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Removes the photo on the server, marks the local profile entry with the remove ID and
		/// silhouette, then records the remove ID as the profile photo ID.
		/// </summary>
		internal void RemoveProfilePhoto()
		{
			CoreService.ImageRemoveFromServer(out var _);
			if (ContactPhotoLookup.ContainsKey(CoreServicesModel.CoreUserID))
			{
				PhotoVM photoVM = ContactPhotoLookup[CoreServicesModel.CoreUserID];
				photoVM.ImageID = RemoveID.ToString();
				photoVM.Filename = string.Empty;
				App.Current.Dispatcher.BeginInvoke(new Action<PhotoVM>(SetToSilhouette), photoVM);
				Save();
			}
			CoreService.SetProfilePhotoID(RemoveID.ToString());
		}

		private void SetToSilhouette(PhotoVM photoVM)
		{
			photoVM.Photo = null;
			photoVM.VectorIcon = ViewModels.IconSettingsVM.Silhouette;
		}

		/// <summary>
		/// Marks the contact's photo as removed, with date MaxValue so server refreshes skip it,
		/// saves the contact and waits for the silhouette to be applied before saving the cache.
		/// </summary>
		internal async void RemoveContactPhoto(CallListItem model)
		{
			PhotoVM Photo = await GetPhoto(model);
			Photo.ImageID = RemoveID.ToString();
			Photo.Date = DateTime.MaxValue;
			Photo.Filename = string.Empty;
			model.ImageId = RemoveID.ToString();
			CoreServicesModel.SaveCallListItem(model, false);
			await App.Current.Dispatcher.BeginInvoke(new Action<PhotoVM>(SetToSilhouette), Photo);
			Save();
		}

		/// <summary>
		/// Stores a user-chosen image for a contact. Its date becomes MaxValue, and its image ID
		/// becomes CustomID unless it already falls in the custom range 4096–4097. The JPEG is
		/// written to the contact photo folder, and the view model is updated on the dispatcher.
		/// </summary>
		internal void SetContactPhoto(CallListItem model, BitmapSource image)
		{
			PhotoVM Photo = null;
			string item = model.ItemId.ToString();
			if (ContactPhotoLookup.ContainsKey(item))
			{
				Photo = ContactPhotoLookup[item];
			}
			else
			{
				PhotoData photoData = new PhotoData
				{
					ImageID = model.ImageId,
					PublicID = item,
					Date = DateTime.MinValue,
					Filename = string.Empty
				};
				Photo = new PhotoVM(photoData);
				LocalCache.Data.Add(photoData);
				ContactPhotoLookup.TryAdd(item, Photo);
			}
			if (Photo != null)
			{
				Photo.Date = DateTime.MaxValue;
				if (!CheckEndpointImageID(model.ImageId, out var LowBits) || LowBits < CustomHex1 || LowBits > CustomHex2)
				{
					model.ImageId = CustomID.ToString();
					CoreServicesModel.SaveCallListItem(model, false);
				}
				Photo.ImageID = model.ImageId;
				string text = $"{AppUtils.ContactPhotoFolder}{model.ItemId}";
				Photo.Filename = text;
				JpegBitmapEncoder jpegBitmapEncoder = new JpegBitmapEncoder();
				jpegBitmapEncoder.Frames.Add(BitmapFrame.Create(image));
				using (FileStream stream = new FileStream(text, FileMode.Create))
				{
					jpegBitmapEncoder.Save(stream);
				}
				App.Current.Dispatcher.BeginInvoke(new Action(delegate
				{
					Photo.Photo = null;
					Photo.Photo = image;
				}), null);
				Save();
			}
		}

		/// <summary>
		/// Own numbers are linked back to the profile photo on the dispatcher; other contacts are
		/// reset to no photo, marked dirty and given date MinValue so the next lookup through
		/// GetPhoto fetches the server photo again.
		/// </summary>
		internal async void RestoreContactPhoto(CallListItem model)
		{
			PhotoVM Photo = await GetPhoto(model);
			if (CoreServicesModel.IsOneOfMyNumbers(model.DialString))
			{
				await App.Current.Dispatcher.BeginInvoke(new Action(delegate
				{
					PhotoVM photoVM = GetPhoto(CoreServicesModel.UserAccountInfo);
					if (photoVM != null)
					{
						Photo.Filename = photoVM.Filename;
						Photo.ImageID = ProfilePhotoID.ToString();
						model.ImageId = ProfilePhotoID.ToString();
						UpdateImageID(model);
						Photo.Photo = photoVM.Photo;
						Save();
					}
				}), null);
				return;
			}
			Photo.Date = DateTime.MinValue;
			Photo.Dirty = true;
			Photo.ImageID = NoneID.ToString();
			model.ImageId = NoneID.ToString();
			UpdateImageID(model);
			await GetPhoto(model);
			Save();
		}



		/// <summary>
		/// Waits for a single user account reply; the first GetPhoto makes sure the entry exists,
		/// setting Dirty lets the second call send a fresh download request, and the cache is saved
		/// even if no info came back.
		/// </summary>
		internal void RestoreProfilePhoto()
		{
			UserAccountInfoEvent Event = null;
			Event = delegate(UserAccountInfo UserInfo)
			{
				CoreService.UserAccountInfoReceived -= Event;
				if (UserInfo != null)
				{
					PhotoVM photo = GetPhoto(UserInfo);
					photo.Dirty = true;
					photo = GetPhoto(UserInfo);
				}
				Save();
			};
			CoreService.UserAccountInfoReceived += Event;
			CoreService.GetUserAccountInfo();
		}
	}
}
