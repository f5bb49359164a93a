/*
 * Tracks the agreements the core service reports, gathers their texts, and sends the user's accept
 * or reject choice back, updating each agreement's status when the reply arrives. The status list
 * comes first, and texts are matched to it by public id. AgreementsReceived fires once every
 * listed agreement has non-blank text. Accept and Reject each mark the agreement pending, attach a
 * handler for the next save result, then send the request. That handler detaches itself and either
 * sets the final status, or restores Received and raises FailedToSave.
 */
using gardaLia.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace gardaLia.Logic.CoreRequests
{
    public static class AgreementsLogic
    {
        static List<AgreementInfo> AgreementList;
        private static AgreementInfo AgreementBeingAccepted;
        private static AgreementInfo AgreementBeingRejected;

        /// <summary>
        /// Runs on first use of the class, so status or text events raised before then are not seen
        /// here.
        /// </summary>
        static AgreementsLogic()
        {
            CoreService.AgreementReceived += OnAgreementReceived;
            CoreService.AgreementStatusReceived += OnAgreementStatusReceived;
        }

        public static event Action<List<AgreementInfo>> AgreementsReceived;
        public static event Action<AgreementInfo> AgreementAccepted;
        public static event Action<AgreementInfo> AgreementRejected;
        public static event Action FailedToSave;

        private static void OnAgreementStatusReceived(List<AgreementInfo> agreementList)
        {
            AgreementList = agreementList;
        }

        private static void OnAgreementReceived(string agreementPublicId, string agreementText)
        {
            if (AgreementList == null) return;

            // SingleOrDefault throws if two entries share the id; texts whose id is not in the
            // list are ignored.
            var agreement = AgreementList.Where(x => x.AgreementPublicId == agreementPublicId).SingleOrDefault();
            if (agreement == null) return;

            agreement.AgreementContent = agreementText;

            if (AgreementsReceived != null)
            {
                // Raised again on each later text while all entries remain filled, not only once.
                if (AgreementList.All(x => !String.IsNullOrWhiteSpace(x.AgreementContent)))
                {
                    AgreementsReceived(AgreementList);
                }
            }
        }

        public static void Accept(AgreementInfo agreement)
        {
            AgreementBeingAccepted = agreement;

            agreement.Status = AgreementStatus.Pending;

            // Subscribed before the request is sent, so an immediate reply is still caught.
            CoreService.AgreementStatusSetResult += OnAgreementAccepted;

            ConferenceManager.SetAgreementAccepted(true, agreement.AgreementPublicId);
        }

        private static void OnAgreementAccepted(bool result)
        {
            CoreService.AgreementStatusSetResult -= OnAgreementAccepted;

            // Called for both outcomes, before the status is updated.
            CoreService.Authorization.AgreementAcceptedSuccessfully();

            if (AgreementBeingAccepted != null)
            {
                if (result)
                {
                    AgreementBeingAccepted.Status = AgreementStatus.Accepted;
                    AgreementAccepted?.Invoke(AgreementBeingAccepted);
                }
                else
                {
                    AgreementBeingAccepted.Status = AgreementStatus.Received;
                    FailedToSave?.Invoke();
                }
            }

            AgreementBeingAccepted = null;
        }

        public static void Reject(AgreementInfo agreement)
        {
            AgreementBeingRejected = agreement;

            agreement.Status = AgreementStatus.RejectionPending;

            CoreService.AgreementStatusSetResult += OnAgreementRejected;

            ConferenceManager.SetAgreementAccepted(false, agreement.AgreementPublicId);
        }

        private static void OnAgreementRejected(bool result)
        {
            CoreService.AgreementStatusSetResult -= OnAgreementRejected;

            if (AgreementBeingRejected != null)
            {
                if (result)
                {
                    AgreementBeingRejected.Status = AgreementStatus.Rejected;
                    AgreementRejected?.Invoke(AgreementBeingRejected);
                }
                else
                {
                    AgreementBeingRejected.Status = AgreementStatus.Received;
                    FailedToSave?.Invoke();
                }
            }

            AgreementBeingRejected = null;
        }
    }
}
