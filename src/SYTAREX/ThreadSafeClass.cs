using System;

namespace SYTAREX
{
    public class ThreadSafeClass
    {
        #region Thread Safe Event Invokes
        /// <summary>
        /// Raises the event safely, no matter which thread called it.
        /// </summary>
        /// <param name="Event">the event delegate to be 
        /// raised via its associated ISynchronizeInvoke</param>
        /// <param name="Args">EventArgs to pass with the event</param>
        protected void SafeRaiseEvent(EventHandler Event, EventArgs Args)
        {
            // Conditionally execute if the event is set (subscribed to)
            if (Event != null) // Make sure event is not null

                // Get a list of all the subscribers to this event
                foreach (Delegate d in Event.GetInvocationList())
                {
                    EventHandler handler = (EventHandler)d;

                    // Get the ISynchronize associated with the subscriber (if any)
                    System.ComponentModel.ISynchronizeInvoke i =
                        (d.Target as System.ComponentModel.ISynchronizeInvoke);

                    try
                    {
                        // If there is an associated ISynchronize object
                        // and it needs to be invoked, do so to ensure
                        // thread-safety with the subscriber
                        if (i != null && i.InvokeRequired)
                        {
                            i.Invoke(handler, new object[] { this, Args });
                        }
                        else
                        {
                            handler(this, Args);
                        }//end if-else
                    }
                    catch
                    {
                        // exceptions are intentionally unhandled
                    }
                }//next
        }//end SafeRaiseEvent

        /// <summary>
        /// Raises the event safely, no matter which thread called it.
        /// </summary>
        /// <param name="Event">the event to be raised via its 
        /// associated ISynchronizeInvoke</param>
        protected void SafeRaiseEvent(SimpleEventHandler Event)
        {
            // Conditionally execute if the event is set (subscribed to)
            if (Event != null)
                // Get a list of all the subscribers to this event
                foreach (Delegate d in Event.GetInvocationList())
                {
                    SimpleEventHandler handler = (SimpleEventHandler)d;

                    // Get the ISynchronizeInvoke associated with the subscriber (if any)
                    System.ComponentModel.ISynchronizeInvoke i =
                        (d.Target as System.ComponentModel.ISynchronizeInvoke);

                    try
                    {
                        // If there is an associated ISynchronizeInvoke object
                        // and it needs to be invoked, do so to ensure
                        // thread-safety with the subscriber
                        if (i != null && i.InvokeRequired)
                        {
                            i.Invoke(handler, new object[] { this });
                        }
                        else
                        {
                            handler(this);
                        }
                    }
                    catch
                    {
                        // exceptions are intentionally unhandled
                    }
                }
        }//end SafeRaiseEvent

        #endregion

    }
}
