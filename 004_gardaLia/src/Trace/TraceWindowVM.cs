/*
 * Holds the view model for a trace window. It receives trace events from a CustomTraceListener and
 * marshals them onto the listener's dispatcher. There it sorts them into per-category collections,
 * and it lets the user pause and resume the live display. While paused, incoming events are
 * queued, and Play replays them in arrival order. It also exposes the logger's debug traces and
 * loads or saves their descriptions and levels as an XML list through file dialogs.
 */
using Common;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Views.Localization;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace gardaLia.Trace
{
    public class TraceWindowVM : ViewModelBase
    {
        #region Constants

        /// <summary>
        /// The part before the bar is the label shown in the open and save dialogs; the part after
        /// limits listed files to the .dtxml extension.
        /// </summary>
        private const String DEBUG_TRACE_FILE_FILTER = "Debug Trace Config|*.dtxml";

        #endregion

        #region Fields

        /// <summary>
        /// Kept so the Dispatcher property can ask it for the dispatcher on first use.
        /// </summary>
        private CustomTraceListener traceListener;

        private Dispatcher _dispatcher;
        private ViewModelCollection<TraceCategoryVM> _traceCategories;
        private ViewModelCollection<DebugTraceVM> _debugTraces;
        private bool _isPlaying;

        /// <summary>
        /// Maps a category name to its view model; the empty-string key is the default category,
        /// which must exist before any event is added because every event goes into it.
        /// </summary>
        private Dictionary<String, TraceCategoryVM> categoryLookup;

        #endregion

        #region Constructor

        /// <summary>
        /// Events that arrive while IsPlaying is false, in arrival order; Play drains them into the
        /// categories.
        /// </summary>
        private ConcurrentQueue<TraceEvent> missedEvents;

        public TraceWindowVM(CustomTraceListener listener)
        {
            categoryLookup = new Dictionary<String, TraceCategoryVM>();
            TraceCategories = new ViewModelCollection<TraceCategoryVM>();
            missedEvents = new ConcurrentQueue<TraceEvent>();

            String defString = Localize.GetString(LocalizationNames.TraceWindow_Default);
            // AddTraceEvent relies on this entry under the empty key whenever it adds an event.
            categoryLookup[String.Empty] = new TraceCategoryVM(defString);
            TraceCategories.Add(categoryLookup[String.Empty]);

            // Creates one DebugTraceVM per trace name the logger reports; the open and save
            // handlers match and write entries by TraceName.
            DebugTraces = new ViewModelCollection<DebugTraceVM>(Logger.GetAllDebugTraces().Select<String, DebugTraceVM>(x => new DebugTraceVM(x)));

            // Starts live, so events are displayed at once rather than queued.
            IsPlaying = true;

            // Commands
            PlayCmd = new RelayCommand(param => Play(param),
                                       param => CanPlay(param));
            PauseCmd = new RelayCommand(param => Pause(param),
                                        param => CanPause(param));
            OpenDebugTracesFileCmd = new RelayCommand(param => OpenDebugTracesFile(param));
            SaveAsDebugTracesFileCmd = new RelayCommand(param => SaveAsDebugTracesFile(param));

            // Events
            listener.TraceEventReceived += listener_TraceEventReceived;

            traceListener = listener;
        }

        /// <summary>
        /// Resolved from the listener on first access and cached, so every later event reuses the
        /// same dispatcher.
        /// </summary>
        private Dispatcher Dispatcher
        {
            get
            {
                if (_dispatcher == null)
                {
                    _dispatcher = traceListener.GetDispatcher();
                }
                return _dispatcher;
            }
        }

        #endregion

        #region Properties

        #region Commands

        public ICommand PlayCmd { get; private set; }
        public ICommand PauseCmd { get; private set; }
        public ICommand OpenDebugTracesFileCmd { get; private set; }
        public ICommand SaveAsDebugTracesFileCmd { get; private set; }

        #endregion

        public ViewModelCollection<TraceCategoryVM> TraceCategories
        {
            get
            {
                return _traceCategories;
            }
            set
            {
                if (_traceCategories != value)
                {
                    _traceCategories = value;
                    OnPropertyChanged("TraceCategories");
                }
            }
        }

        public ViewModelCollection<DebugTraceVM> DebugTraces
        {
            get
            {
                return _debugTraces;
            }
            set
            {
                if (_debugTraces != value)
                {
                    _debugTraces = value;
                    OnPropertyChanged("DebugTraces");
                }
            }
        }

        public Boolean IsPlaying
        {
            get
            {
                return _isPlaying;
            }
            set
            {
                if (_isPlaying != value)
                {
                    _isPlaying = value;
                    OnPropertyChanged("IsPlaying");
                }
            }
        }

        #endregion

        #region Private Methods

        private void listener_TraceEventReceived(TraceEvent traceEvent)
        {
            // Queues the work on the dispatcher asynchronously, so the thread raising the event
            // does not wait for the collections to be updated.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                // The lock on the TraceEvent type is shared with Play, so the IsPlaying check and
                // the add or enqueue cannot interleave with a replay of queued events.
                lock (typeof(TraceEvent))
                {
                    if (IsPlaying)
                    {
                        AddTraceEvent(traceEvent);
                    }
                    else
                    {
                        missedEvents.Enqueue(traceEvent);
                    }
                }
            }));
        }

        private void AddTraceEvent(TraceEvent traceEvent)
        {
            // The first event of an unseen category creates its view model and appends it to
            // TraceCategories.
            if (!categoryLookup.ContainsKey(traceEvent.Category))
            {
                categoryLookup[traceEvent.Category] = new TraceCategoryVM(traceEvent.Category);
                TraceCategories.Add(categoryLookup[traceEvent.Category]);
            }

            // Every event goes to the default category; an event in category "Net" also lands in
            // the Net category, while one with an empty category is added once, since its own
            // category is the default.
            categoryLookup[String.Empty].Events.Add(traceEvent);
            if (traceEvent.Category != String.Empty)
            {
                categoryLookup[traceEvent.Category].Events.Add(traceEvent);
            }
        }

        #endregion

        #region Command Methods

        /// <summary>
        /// Only clears the flag; later events go to missedEvents until Play. CanPause and CanPlay
        /// enable exactly one of the two commands, depending on IsPlaying.
        /// </summary>
        private void Pause(Object obj)
        {
            IsPlaying = false;
        }

        private Boolean CanPause(Object obj)
        {
            return IsPlaying;
        }

        private void Play(Object obj)
        {
            // IsPlaying is set inside the same lock the event handler takes, so an event cannot be
            // queued after the drain has finished and be left behind.
            lock (typeof(TraceEvent))
            {
                IsPlaying = true;
                // Replays queued events first in, first out; three events queued during a pause
                // are added in the order received. A failed TryDequeue while Count is positive
                // waits 10 ms and retries.
                while (missedEvents.Count > 0)
                {
                    TraceEvent e = null;
                    if (missedEvents.TryDequeue(out e))
                    {
                        AddTraceEvent(e);
                    }
                    else
                        Thread.Sleep(10);
                }
            }
        }

        private Boolean CanPlay(Object obj)
        {
            return !IsPlaying;
        }

        private void OpenDebugTracesFile(Object obj = null)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.Filter = DEBUG_TRACE_FILE_FILTER;

            // The file is read in the FileOk handler, which runs when the user confirms a file,
            // before ShowDialog returns.
            openDialog.FileOk += (object a, CancelEventArgs b) =>
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<DebugTrace>));
                    using (Stream selectedFily = openDialog.OpenFile())
                    {
                        List<DebugTrace> dts = (List<DebugTrace>)serializer.Deserialize(selectedFily);
                        // Each loaded entry updates only the first DebugTraceVM with the same
                        // TraceName; names not in DebugTraces are ignored, and traces absent from
                        // the file keep their values.
                        foreach (DebugTrace dt in dts)
                        {
                            foreach (DebugTraceVM vm in DebugTraces)
                            {
                                if (dt.TraceName == vm.TraceName)
                                {
                                    vm.Description = dt.Description;
                                    vm.Level = dt.Level;
                                    break;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Any failure opening or deserializing the file is shown as a localized
                    // message instead of propagating.
                    MessageBox.Show(Localize.GetString(LocalizationNames.TraceWindow_Error_open_file));
                }
            };
            openDialog.ShowDialog();
        }

        private void SaveAsDebugTracesFile(Object obj = null)
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Filter = DEBUG_TRACE_FILE_FILTER;

            saveDialog.FileOk += (object a, CancelEventArgs b) =>
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<DebugTrace>));
                    // Copies name, description and level into plain DebugTrace objects, the same
                    // list type the open handler deserializes, so a saved file can be loaded back.
                    IEnumerable<DebugTrace> dts = DebugTraces.Select(vm => new DebugTrace()
                    {
                        TraceName = vm.TraceName,
                        Description = vm.Description,
                        Level = vm.Level
                    });
                    // OpenFile on a SaveFileDialog creates the chosen file or overwrites an
                    // existing one.
                    using (Stream selectedFile = saveDialog.OpenFile())
                    {
                        serializer.Serialize(selectedFile, dts.ToList());
                    }
                }
                catch
                {
                    // Any failure building or writing the list is reported with a localized
                    // message instead of propagating.
                    MessageBox.Show(Localize.GetString(LocalizationNames.TraceWindow_Error_opensave_file));
                }
            };

            saveDialog.ShowDialog();
        }

        #endregion
    }
}
