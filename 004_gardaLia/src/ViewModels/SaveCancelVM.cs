/*
 * Backs a save/cancel pair of buttons. Either command records the choice in DialogResults and then
 * raises CloseRequested so the owner can close the view. The result is set before the event, so
 * handlers can already read it.
 */
using Common;
using System;
using System.Windows.Input;

namespace gardaLia.ViewModels
{
    public class SaveCancelVM
    {
        public SaveCancelVM()
        {
            DialogResults = null;
            SaveCommand = new BasicCommand(Save);
            CancelCommand = new BasicCommand(Cancel);
        }

        public event Action CloseRequested;

        // command handlers ==============================================================================================================
        //
        private void Save()
        {
            DialogResults = true;

            if (CloseRequested != null)
            {
                CloseRequested();
            }
        }

        private void Cancel()
        {
            DialogResults = false;

            if (CloseRequested != null)
            {
                CloseRequested();
            }
        }

        public ICommand SaveCommand
        {
            get;
            private set;
        }

        public ICommand CancelCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// null until a command runs, true after Save, false after Cancel. A command run again
        /// overwrites the earlier value.
        /// </summary>
        public Nullable<bool> DialogResults { get; set; }
    }
}
