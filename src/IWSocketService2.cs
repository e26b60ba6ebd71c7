/*
 * Connects over TCP to a fixed local endpoint and exchanges brace-delimited ASCII text commands
 * (get, set and execute requests) with the peer. Outgoing requests mostly go through Send, which
 * connects on demand and writes with a blocking call. Incoming data arrives through a chain of
 * asynchronous receives started by BeginReceive and ended in ReceiveCallback, which hands each
 * completed message to IWProcessResponse. IWProcessResponse reads the command word, turns "value"
 * replies into a dictionary and "xmltable" replies into a DataTable, and then either stores the
 * result for a blocked synchronous caller or raises an event, marshalled to the target's thread
 * when needed. The receive mode, the pending result fields and the partial-table buffer are shared
 * by all calls, and each new request overwrites them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Data;
using System.Xml;
using System.ComponentModel;

namespace SYTAREX.Services
{
    public class IWSocketService2
    {
        /// <summary>
        /// Every connection targets this loopback address and port; no method takes another
        /// endpoint.
        /// </summary>
        private const string DEFAULT_IP = "127.0.0.1";
        private const int DEFAULT_PORT = 750;
        /// <summary>
        /// Sets the socket's own send and receive buffer sizes; StateObject's receive buffer is
        /// four times this, 32768 bytes.
        /// </summary>
        private const int BUFFER_SIZE = 8192;
        /// <summary>
        /// In milliseconds, so each Wait blocks at most 10 seconds; the synchronous getters call
        /// Wait in a loop, so they can wait longer in total while the socket stays connected.
        /// </summary>
        private const int TIMEOUT = 10000;

        public delegate void IWGetVariblesReceivedDelegate(IWDictionary Variables);
        public delegate void IWGetTableReceivedDelegate(DataTable dt);
        public delegate void IWMessageReceivedDelegate(string Message);
        public event IWGetVariblesReceivedDelegate IWGetVariblesReceived;
        public event IWGetTableReceivedDelegate IWGetTableReceived;
        public event IWMessageReceivedDelegate IWMessageReceived;

        /// <summary>
        /// Set by the handler-taking IWGetVariablesASync; when non-null it is raised for "value"
        /// replies instead of the IWGetVariblesReceived event.
        /// </summary>
        private IWGetVariblesReceivedDelegate _IWGetVariblesReceivedHandler;
        /// <summary>
        /// When non-null, it is raised for asynchronous table replies instead of the
        /// IWGetTableReceived event.
        /// </summary>
        private IWGetTableReceivedDelegate _IWGetTableReceivedHandler;

        /// <summary>
        /// Reset to zero by IWGetTable; ProcessBracketCount adds one per '&lt;' and subtracts one
        /// per '&gt;'.
        /// </summary>
        private int _intBracketCount;

        enum RecieveModes
        {
            Sync,
            ASync
        }
        
        /// <summary>
        /// Sync makes IWProcessResponse store a parsed result for a blocked caller, while ASync
        /// makes it raise events; each get method sets this before sending.
        /// </summary>
        private RecieveModes _RecieveMode = RecieveModes.ASync;
        private Socket _socket;
        private StringBuilder _currentData;
        /// <summary>
        /// A manual-reset event: IWProcessResponse sets it after each processed response, and only
        /// SendAsync resets it, so once it is signalled Wait returns at once until the next
        /// SendAsync.
        /// </summary>
        protected EventWaitHandle _waitHandle;
        private IWDictionary _recVariables;
        private DataTable _recTable;
        /// <summary>
        /// Holds the data part of the last processed response, whatever its command.
        /// </summary>
        private string _recExecuteResponse;
        /// <summary>
        /// When non-empty, the next received message is treated as a continuation of this command:
        /// IWProcessResponse skips header parsing and uses the whole text as data.
        /// </summary>
        private string _strLastCommand = "";
        /// <summary>
        /// Accumulates xmltable text that has not yet loaded as XML, so later chunks can be
        /// appended to it.
        /// </summary>
        private string _strLastMessage = "";
        
        private bool _blnSendComplete;

        /// <summary>
        /// The socket starts unconnected; Send connects it on first use through Connect.
        /// </summary>
        public IWSocketService2()
        {
            InitSocket();
            _waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
            _currentData = new StringBuilder();
        }

        /// <summary>
        /// Connect calls this before every attempt, so each connection uses a fresh IPv4 TCP
        /// socket.
        /// </summary>
        private void InitSocket()
        {
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _socket.ReceiveBufferSize = BUFFER_SIZE;
            _socket.SendBufferSize = BUFFER_SIZE;
        }

        /// <summary>
        /// Returns true at once if already connected; otherwise builds a new socket, connects and
        /// starts the receive loop. On failure it returns false, and shows a message box only when
        /// Silent is false.
        /// </summary>
        public bool Connect(bool Silent = true)
        {
            try
            {
                if (IsConnected()) return true;
                InitSocket();
                _socket.Connect(IPAddress.Parse(DEFAULT_IP), DEFAULT_PORT);
                // The receive loop must start right after connecting so that replies to the first
                // request are picked up.
                BeginReceive();
            }
            catch (Exception ex)
            {
                if (!Silent)
                    MessageBox.Show("Connect Error: " + ex.Message, "Error");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shuts down both directions, closes the socket and replaces it with a fresh unconnected
        /// one, so IsConnected then reports false and Connect can run again. Any error shows a
        /// message box and returns false.
        /// </summary>
        public bool Disconnect()
        {
            if (!_socket.Connected)
                return true;

            try
            {
                _socket.Shutdown(SocketShutdown.Both);
                _socket.Close();
                _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Disconnect Error: " + ex.Message, "Error");
                return false;
            }

            return true;
        }

        public bool IsConnected()
        {
            return _socket.Connected;
        }

        /// <summary>
        /// Returns on signal or timeout without saying which, so callers recheck their result field
        /// after each call.
        /// </summary>
        public void Wait()
        {
            _waitHandle.WaitOne(TIMEOUT);
        }

        /// <summary>
        /// Carries the socket, a 32768-byte receive buffer and the text accumulated across chained
        /// receives for one message.
        /// </summary>
        public class StateObject
        {
            public Socket Socket = null;
            public const int BufferSize = BUFFER_SIZE * 4;
            public byte[] Buffer = new byte[BufferSize];
            public StringBuilder Message = new StringBuilder();

            public StateObject(Socket Socket)
            {
                this.Socket = Socket;
            }
        }

        /// <summary>
        /// Each call uses a new StateObject, so every message starts with empty text. Exceptions
        /// are only written to the console, and in that case no receive is pending.
        /// </summary>
        public void BeginReceive()
        {
            try
            {
                StateObject State = new StateObject(_socket);
                _socket.BeginReceive(State.Buffer, 0, StateObject.BufferSize, SocketFlags.None,
                        new AsyncCallback(ReceiveCallback), State);
            } catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Decodes the received bytes and appends them to the message text. Text shorter than 32768
        /// characters is taken as a complete message and passed to IWProcessResponse, which starts
        /// the next receive itself; longer text keeps reading into the same state. For example, a
        /// 500-byte read is processed at once, while a full 32768-byte read triggers another
        /// receive.
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                StateObject State = (StateObject)ar.AsyncState;
                int RecCount = State.Socket.EndReceive(ar);

                // Zero bytes means the peer closed the connection.
                if (RecCount > 0)
                {
                    // ASCII decoding replaces any byte above 127 with '?'.
                    string strText = Encoding.ASCII.GetString(State.Buffer, 0, RecCount);
                    State.Message.Append(strText);
                    if (State.Message.Length < StateObject.BufferSize)
                    {
                        IWProcessResponse(State.Message.ToString());
                    }
                    else
                    {
                        State.Socket.BeginReceive(State.Buffer, 0, StateObject.BufferSize, SocketFlags.None,
                            new AsyncCallback(ReceiveCallback), State);
                    }
                }
                else
                {
                    // On close, text longer than one character is still processed; otherwise the
                    // socket is disconnected and replaced.
                    if (State.Message.Length > 1)
                    {
                        IWProcessResponse(State.Message.ToString());
                    }
                    else
                    {
                        Disconnect();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        #region Send Methods
        /// <summary>
        /// If connecting fails the request is dropped silently, and the send blocks until the
        /// socket accepts the bytes.
        /// </summary>
        public void Send(string Message)
        {
            if (!Connect(true))
                return;

            // Clearing this abandons any partial xmltable continuation, so the reply to this
            // request is parsed from its header.
            _strLastCommand = "";
            StateObject State = new StateObject(_socket);
            State.Buffer = Encoding.ASCII.GetBytes(Message);
            _socket.Send(State.Buffer, 0, State.Buffer.Length, SocketFlags.None);
        }

        /// <summary>
        /// Does not connect first, so the socket must already be connected. Resetting the handle
        /// makes a later Wait block until the next response is processed.
        /// </summary>
        public void SendAsync(string Message)
        {
            StateObject State = new StateObject(_socket);
            State.Buffer = Encoding.ASCII.GetBytes(Message);
            _socket.BeginSend(State.Buffer, 0, State.Buffer.Length, SocketFlags.None, null, State);
            _waitHandle.Reset();
        }

        /// <summary>
        /// Signals the wait handle when used as a send completion callback.
        /// </summary>
        private void OnSendCallback(IAsyncResult ar)
        {
            _waitHandle.Set();
        }

        #endregion

        #region Public Methods

        #region Execute
        /// <summary>
        /// Sends the command to InfoWorks to be executed.
        /// </summary>
        public void IWExecute(string Command)
        {
            // Doubled braces are literal in the format string, so Command "run" gives "{Execute
            // /nr, run}".
            string request = string.Format("{{Execute /nr, {0}}}", Command);
            Send(request);
        }

        /// <summary>
        /// Returns an empty string at once; any reply is handled by the receive loop and raised as
        /// an event.
        /// </summary>
        public string IWExecuteASync(string Command)
        {
            string request = string.Format("{{Execute /nr, {0}}}", Command);
            SendAsync(request);
            return "";
        }

        #endregion

        #region Set Variables

        /// <summary>
        /// The request text comes from IWDictionary.SetCommand(false), built from the given
        /// strings.
        /// </summary>
        public void IWSetVariables(params string[] Variables)
        {
            IWDictionary dict = new IWDictionary(Variables);
            string request = dict.SetCommand(false);

            Send(request);
        }

        public void IWSetVariablesASync(params string[] Variables)
        {
            IWDictionary dict = new IWDictionary(Variables);
            string request = dict.SetCommand(false);
            
            SendAsync(request);
        }

        public void IWSetVariablesASync(IWDictionary Variables)
        {
            string request = Variables.SetCommand(false);
            
            SendAsync(request);
        }

        /// <summary>
        /// Each variable's Join output gets a leading ", ", so two variables yield "{Set /nr, a,
        /// b}" where a and b are their Join results; this overload sends with the blocking Send.
        /// </summary>
        public void IWSetVariablesASync(List<IWVariable> Variables)
        {
            StringBuilder sb = new StringBuilder();
            
            foreach (IWVariable variable in Variables)
            {
                sb.Append( string.Format(", {0}", variable.Join()) );
            }

            string request = string.Format("{{Set /nr{0}}}", sb);

            Send(request);
        }

        #endregion

        #region Get Variables

        /// <summary>
        /// The stored handler stays in place for later "value" replies; for example, names "A" and
        /// "B" give "{get A,B}".
        /// </summary>
        public void IWGetVariablesASync(IWGetVariblesReceivedDelegate IWGetVariblesReceivedHandler, params string[] Variables)
        {
            _IWGetVariblesReceivedHandler = IWGetVariblesReceivedHandler;
            
            string request = string.Format("{{get {0}}}", string.Join(",", Variables));
            _RecieveMode = RecieveModes.ASync;
            
            Send(request);
        }

        /// <summary>
        /// Leaves the stored handler unchanged, so the reply goes to any handler stored earlier, or
        /// else to the event.
        /// </summary>
        public void IWGetVariablesASync(params string[] Variables)
        {
            string request = string.Format("{{get {0}}}", string.Join(",", Variables));
            _RecieveMode = RecieveModes.ASync;
            
            Send(request);
        }

      
        /// <summary>
        /// Blocks until the reply is parsed into _recVariables; returns null if the socket is
        /// disconnected first.
        /// </summary>
        public IWDictionary IWGetVariables(params string[] Variables)
        {
            string request = string.Format("{{get {0}}}", string.Join(",", Variables));

            _RecieveMode = RecieveModes.Sync;
            _recVariables = null;

            Send(request);

            // Ends when IWProcessResponse fills _recVariables or the socket disconnects; each Wait
            // is bounded by TIMEOUT, so the loop keeps polling while connected.
            while (_recVariables == null && IsConnected())
                Wait();
            
            return _recVariables;
        }

        /// <summary>
        /// Returns the first value that the dictionary's Values yields, or "" when no reply came or
        /// the reply held no key=value items.
        /// </summary>
        public string IWGetVariable(string Variable)
        {
            string request = string.Format("{{get {0}}}", Variable);

            _RecieveMode = RecieveModes.Sync;
            _recVariables = null;

            Send(request);

            while (_recVariables == null && IsConnected())
                Wait();

            if (_recVariables == null)
                return "";
            foreach (string value in _recVariables.Values)
                return value;
            
            return "";
        }

        /// <summary>
        /// Calls each subscriber separately. If a subscriber's target implements ISynchronizeInvoke
        /// and needs invoking, Invoke runs it on that target's thread and blocks until it finishes.
        /// Exceptions from each handler are swallowed, so one failing handler doesn't stop the
        /// rest.
        /// </summary>
        protected void SafeRaiseIWGetVariblesReceived(IWGetVariblesReceivedDelegate Event, IWDictionary Variables)
        {
            if (Event != null)
            {
                IWGetVariblesReceivedDelegate tempDelegate;
                ISynchronizeInvoke objTarget;
                foreach (Delegate tempdelegate in Event.GetInvocationList())
                {
                    tempDelegate = (IWGetVariblesReceivedDelegate)tempdelegate;
                    objTarget = tempDelegate.Target as ISynchronizeInvoke;

                    try
                    {
                        if (objTarget != null && objTarget.InvokeRequired)
                        {
                            objTarget.Invoke(tempDelegate, new object[] { Variables });
                        }
                        else
                        {
                            tempDelegate.Invoke(Variables);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
        #endregion

        #region Get Table
        
        /// <summary>
        /// Blocks until a parsed table is stored, and returns null if the connection drops first.
        /// The reply may span several receives; IWProcessResponse buffers them until the XML loads.
        /// </summary>
        public DataTable IWGetTable(string ExposedName)
        {
            string request = string.Format("{{get {0}}}", ExposedName);

            _RecieveMode = RecieveModes.Sync;            
            _recTable = null;
            _intBracketCount = 0;

            Send(request);

            while (_recTable == null && IsConnected())
                Wait();

            return _recTable;
        }

        /// <summary>
        /// The parsed table is delivered through the table handler or event, not returned.
        /// </summary>
        public void IWGetTableASync(string ExposedName)
        {
            string request = string.Format("{{get {0}}}", ExposedName);
            _RecieveMode = RecieveModes.ASync;
            Send(request);
        }

        protected void SafeRaiseIWGetTableReceived(IWGetTableReceivedDelegate Event, DataTable dt)
        {
            if (Event != null)
            {
                IWGetTableReceivedDelegate tempDelegate;
                ISynchronizeInvoke objTarget;
                foreach (Delegate tempdelegate in Event.GetInvocationList())
                {
                    tempDelegate = (IWGetTableReceivedDelegate)tempdelegate;
                    objTarget = tempDelegate.Target as ISynchronizeInvoke;

                    try
                    {
                        if (objTarget != null && objTarget.InvokeRequired)
                        {
                            objTarget.Invoke(tempDelegate, new object[] { dt });
                        }
                        else
                        {
                            tempDelegate.Invoke(dt);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
        
        #endregion

        #region Process Response

        /// <summary>
        /// Dispatches a complete message by command. Every branch restarts the receive, because
        /// ReceiveCallback does not do so for a processed message. The wait handle is set after
        /// each dispatch.
        /// </summary>
        private void IWProcessResponse(string Message)
        {
            string Command = null, Data = null;

            // A pending continuation means this text is more data for the previous command and
            // carries no header.
            if (_strLastCommand.Length > 0)
            {
                Command = _strLastCommand;
                Data = Message;
            }
            else
            {
                if (!ParseIWMessage(Message, out Command, out Data))
                    return;
            }

            _recExecuteResponse = Data;

            if (Command == "value")
            {
                // parse the data into a dictionary
                IWDictionary variables = new IWDictionary();
                // Data "A=1, B=2" gives key A with value "1" and key B with value "2"; items
                // without '=' are skipped, and a value containing a comma is cut at it.
                string[] Items = Data.Split(',');
                int Pos;
                string Key, Value;

                foreach (string Item in Items)
                {
                    // Only the first '=' splits, so "X=a=b" gives key X and value "a=b".
                    Pos = Item.IndexOf("=");
                    if (Pos < 0)
                        continue;
                    Key = Item.Substring(0, Pos).Trim();
                    Value = Item.Substring(Pos + 1).Trim();
                    variables.Add(Key, Value);
                }

                // Sync hands the dictionary to the blocked caller; ASync prefers the stored
                // handler over the event.
                if (_RecieveMode == RecieveModes.Sync)
                {
                    _recVariables = variables;
                }
                else
                {
                    if (_IWGetVariblesReceivedHandler != null)
                    {
                        SafeRaiseIWGetVariblesReceived(_IWGetVariblesReceivedHandler, variables);
                    }
                    else if (IWGetVariblesReceived != null)
                    {
                        SafeRaiseIWGetVariblesReceived(IWGetVariblesReceived, variables);
                    }
                }
                BeginReceive();
            }
            else if (Command == "xmltable")
            {
                // In Sync mode, partial XML is buffered until it loads.
                if(_RecieveMode == RecieveModes.Sync)
                {
                    // Buffered text is prepended and parsing is retried. A null result means the
                    // XML did not load yet, so the text is kept as a continuation; success clears
                    // both fields.
                    if(Data.Length > 0)
                    {
                        if (!string.IsNullOrEmpty(_strLastMessage))
                            Data = _strLastMessage + Data;

                        _recTable = ParseIWXMLTable(Data);
                        if (_recTable == null)
                        {
                            _strLastCommand = "xmltable";
                            _strLastMessage = Data;
                        }
                        else
                        {
                            _strLastCommand = "";
                            _strLastMessage = "";
                        }
                        BeginReceive();
                    }
                    else
                    {
                        // An "{XML" header with no '<' yields empty data, so the next chunk is
                        // marked as table XML.
                        _strLastCommand = "xmltable";
                        BeginReceive();
                    }
                }
                else
                {
                    // The receive is restarted before the handlers run; the parse result, null if
                    // the XML does not load, goes straight to them.
                    BeginReceive();
                    if (_IWGetTableReceivedHandler != null)
                    {
                        SafeRaiseIWGetTableReceived(_IWGetTableReceivedHandler, ParseIWXMLTable(Data));
                    }
                    else if (IWGetTableReceived != null)
                    {
                        SafeRaiseIWGetTableReceived(IWGetTableReceived, ParseIWXMLTable(Data));
                    }
                }
            }
            else
            {
                // Other replies raise the message event with only the command word; for "{Done
                // ok}" that is "done", and "ok" is kept in _recExecuteResponse.
                BeginReceive();
                if (IWMessageReceived != null)
                {
                    SafeRaiseMessageReceived(IWMessageReceived, Command);
                }
            }

            // Finally
            _waitHandle.Set();
        }

        /// <summary>
        /// The count carries over between calls; "&lt;a&gt;&lt;b&gt;" adds two and subtracts two,
        /// netting zero.
        /// </summary>
        private void ProcessBracketCount(string Data)
        {
            for (int i = 0; i < Data.Length; i++)
            {
                if (Data[i] == '<')
                    _intBracketCount++;
                else if (Data[i] == '>')
                    _intBracketCount--;
            }
        }

        protected void SafeRaiseMessageReceived(IWMessageReceivedDelegate Event, string Message)
        {
            if (Event != null)
            {
                IWMessageReceivedDelegate tempDelegate;
                ISynchronizeInvoke objTarget;
                foreach (Delegate tempdelegate in Event.GetInvocationList())
                {
                    tempDelegate = (IWMessageReceivedDelegate)tempdelegate;
                    objTarget = tempDelegate.Target as ISynchronizeInvoke;

                    try
                    {
                        if (objTarget != null && objTarget.InvokeRequired)
                        {
                            objTarget.Invoke(tempDelegate, new object[] { Message });
                        }
                        else
                        {
                            tempDelegate.Invoke(Message);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
        #endregion

        #endregion

        #region Parse IW Messages

        /// <summary>
        /// Returns true on every path; unrecognised text becomes the command with empty data.
        /// </summary>
        private bool ParseIWMessage(string Message, out string Command, out string Data)
        {
            Command = "";
            Data = "";
            Message = Message.Trim();

            // For "{XML" replies the data starts at the first '<', or is empty when there is none
            // yet.
            if (Message.StartsWith("{XML"))
            {
                Command = "xmltable";

                if (Message.Contains("<"))
                {
                    Data = Message.Substring(Message.IndexOf("<"));
                }                
                return true;
            }

            // "{Value A=1, B=2}" gives the lowercased command "value" and data "A=1, B=2"; a
            // braced message without a space falls through with its braces removed.
            if (Message.Length > 0 && Message[0] == '{' && Message[Message.Length - 1] == '}')
            {
                Message = Message.Substring(1, Message.Length - 2);

                if (Message.Contains(" "))
                {
                    Command = Message.Substring(0, Message.IndexOf(" ")).Trim().ToLower();
                    Data = Message.Substring(Message.IndexOf(" ")).Trim();
                    return true;
                }
            }

            // Unbraced text is passed on trimmed but not lowercased.
            Command = Message;
            return true;
        }

        /// <summary>
        /// Loads the XML and makes one column per Property element with Style='2' anywhere in the
        /// document, named by its Name attribute, with its child nodes' inner text as the values in
        /// order. Row i takes the i-th value of each property. Empty input gives an empty table.
        /// Load errors, no matching properties, duplicate names or a shorter value list all throw
        /// inside the try and return null, which IWProcessResponse treats as incomplete XML.
        /// </summary>
        private DataTable ParseIWXMLTable(string Data)
        {
            DataTable dt = new DataTable();
            DataRow dtr;
            XmlDocument xmldoc;
            Dictionary<string, List<string>> properties;
            List<string> Values;
            bool blnHasData;
            int i, rc;
            string strValue;

            if ((Data = Data.Trim()).Length == 0)
            {
                return dt;
            }
            
            if (!Data.StartsWith("<"))
            {
                // Drops any header text before the first tag.
                Data = Data.Substring(Data.IndexOf("<"));
            }
            
            try
            {
                xmldoc = new XmlDocument();
                // With no resolver, external resources such as DTDs are not fetched.
                xmldoc.XmlResolver = null;
                xmldoc.LoadXml(Data.Trim());
                properties = new Dictionary<string, List<string>>();

                foreach (XmlNode node in xmldoc.SelectNodes("//Property[@Style='2']"))
                {
                    if (node is XmlElement)
                    {
                        XmlElement element = node as XmlElement;
                        dt.Columns.Add(element.GetAttribute("Name"));
                        Values = new List<string>();

                        foreach (XmlNode child in node.ChildNodes)
                        {
                            Values.Add(child.InnerText);
                        }

                        properties.Add(element.GetAttribute("Name"), Values);
                    }
                }

                // The row count comes from the first column's list, so every other list needs at
                // least that many values.
                rc = properties[dt.Columns[0].ColumnName].Count;
                for (i = 0; i < rc; i++)
                {
                    dtr = dt.NewRow();
                    blnHasData = false;

                    foreach (string PropertyName in properties.Keys)
                    {
                        strValue = properties[PropertyName][i];

                        // "0" and "False" count as empty: a row of "", "0" and "False" is dropped,
                        // while a row of "0" and "5" is kept.
                        if (!string.IsNullOrEmpty(strValue) && strValue != "0" && strValue != "False")
                            blnHasData = true;

                        dtr[PropertyName] = properties[PropertyName][i];
                    }

                    if(blnHasData)
                        dt.Rows.Add(dtr);
                }
            }
            catch (Exception)
            {
                return null;
            }

            return dt;
        }

        #endregion        

        #region Message Parser

        /// <summary>
        /// Joins each variable's Join output with ", ", giving "{Set /nr, a, b}" for two variables
        /// and "{Set /nr, }" for an empty list.
        /// </summary>
        public string CreateSetMessage( List<IWVariable> variableList )
        {
            StringBuilder sb = new StringBuilder();
            foreach( IWVariable variable in variableList )
            {
                if( sb.Length > 0 )
                    sb.Append( ", " );

                sb.Append( variable.Join() );
            }

            return "{Set /nr, " + sb + "}";
        }

        public string CreateSetMessage(IWVariable variable)
        {
            var list = new List<IWVariable>();
            list.Add(variable);
            return CreateSetMessage(list);
        }


        /// <summary>
        /// Uses only the names, so variables A and B give "{Get A, B}".
        /// </summary>
        public string CreateGetMessage( List<IWVariable> variableList)
        {
            StringBuilder sb = new StringBuilder();
            foreach (IWVariable variable in variableList)
            {
                if (sb.Length > 0)
                    sb.Append(", ");

                sb.Append(variable.Name);
            }

            return "{Get " + sb + "}";
        }

        public string CreateGetMessage(IWVariable variable)
        {
            var list = new List<IWVariable>();
            list.Add(variable);
            return CreateGetMessage(list);
        }


        /// <summary>
        /// Returns an empty list for text that fails ValidateValueMessage.
        /// </summary>
        public List<IWVariable> ParseValueMessage( string message )
        {
            List<IWVariable> variableList = new List<IWVariable>();

            if( !ValidateValueMessage( message ) )
                return variableList;

            // Removes "{Value" and the last character, so "{Value A=1,B=2}" leaves " A=1,B=2",
            // which splits into " A=1" and "B=2" for IWVariable.Split.
            message = message.Substring( 6, message.Length - 7 );
            string[] variables = message.Split( new char[] { ',' } );

            foreach( string s in variables )
            {
                IWVariable variable = new IWVariable();
                variable.Split( s );
                variableList.Add( variable );
            }

            return variableList;
        }

        /// <summary>
        /// Returns the text after the first ']', or "" when there is none or it is the first
        /// character.
        /// </summary>
        public string ParseXMLMessage( string message )
        {
            string data = "";
            int idx = message.IndexOf( "]" );
            if( idx > 0 )
                data = message.Substring( idx + 1 );

            return data;
        }

        /// <summary>
        /// Takes the text from the second character up to the first space, so "{Value A=1}" gives
        /// "Value"; a space at index 0 or 1, or none at all, gives "".
        /// </summary>
        public string GetMessageHeader( string message )
        {
            int idx = message.IndexOf( " " );

            if( idx < 2 )
                return "";

            return message.Substring( 1, idx ).Trim();
        }

        /// <summary>
        /// Needs at least 10 characters and a case-sensitive "Value" at index 1.
        /// </summary>
        private bool ValidateValueMessage( string message )
        {
            if( message.Length < 10 )
                return false;

            string s = message.Substring( 1, 5 );
            if( s != "Value" )
                return false;

            return true;
        }

        #endregion

    }
}
