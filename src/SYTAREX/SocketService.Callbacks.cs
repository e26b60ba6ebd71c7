/*
 * Delegate types that Send and Receive take and call once a send or receive on the socket has
 * completed.
 */
namespace SYTAREX
{
    public abstract partial class SocketService
    {
        #region /*--Event Dependent Delegates*/
        //-------------------------------------
        public delegate void DataReceivedCallback();
        public delegate void DataSentCallback();
        #endregion
    }
}
