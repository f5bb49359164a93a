/*
 * Wraps a native call-history manager pointer, which the constructor stores as given without any
 * null check.
 */
namespace gardaLia.Engine
{
    using System.Runtime.ExceptionServices;

    public partial class CallHistoryManager
    {
        private unsafe IstiCallHistoryManager* m_pCallHistoryManager;

        public unsafe CallHistoryManager(IstiCallHistoryManager* pCallHistoryManager)
        {
            this.m_pCallHistoryManager = pCallHistoryManager;
        }
    }
}
