/*
 * Call-history row that adds an agent identifier to the shared call-list item and logs a
 * call-history telemetry event before each action it overrides. Update refreshes the base fields
 * first and then copies AgentID, so the AgentID notification comes after the base refresh. Every
 * action override logs first and then calls the base implementation, so the event is recorded even
 * if the base action throws.
 */
using gardaLia.Managers;


namespace gardaLia.ViewModels.Phonebook
{
    public class CallHistoryItemVM : CallListItemVM
    {
        private string _agentID;
        public string AgentID
        {
            get
            {
                return _agentID;
            }
            set
            {
                // Notification is raised only when the identifier actually differs from the stored
                // one.
                if (_agentID != value)
                {
                    _agentID = value;
                    OnPropertyChanged(nameof(AgentID));
                }
            }
        }

        public override void Update(Engine.CallListItem item)
        {
            // Base fields are refreshed before AgentID so the whole item is updated from the same
            // engine item.
            base.Update(item);

            AgentID = item.AgentID;
        }

        protected override void Delete(object param)
        {
            TelemetryManager.Instance.CallHistoryUsage("Call History Item Deleted");
            base.Delete(param);
        }

        protected override void SendDirectSignMail(object param)
        {
            TelemetryManager.Instance.CallHistoryUsage("Call History Item Send Direct SignMail");
            base.SendDirectSignMail(param);
        }

        protected override void AddToPhoneBook(object param)
        {
            TelemetryManager.Instance.CallHistoryUsage("Call History Item Add Contact");
            base.AddToPhoneBook(param);
        }

        protected override void AddToExistingContact(object param)
        {
            TelemetryManager.Instance.CallHistoryUsage("Call History Item Add to Existing");
            base.AddToExistingContact(param);
        }

        protected override void AddToBlockList(object param)
        {

            TelemetryManager.Instance.CallHistoryUsage("Call History Item Block");
            base.AddToBlockList(param);
        }

        protected override void RemoveFromBlockList(object param)
        {
            TelemetryManager.Instance.CallHistoryUsage("Remove From Block List");
            base.RemoveFromBlockList(param);
        }

        protected override void Call(object param)
        {
            TelemetryManager.Instance.CallHistoryUsage("Call History Item Dialed");
            base.Call(param);
        }

        /// <summary>
        /// Selecting a history item records nothing, unlike a block-list item, which logs a view
        /// event.
        /// </summary>
        internal override void Selected()
        {
        }
    }
}
