/*
 * Sends brace-delimited commands such as {Set ...}, {get ...} and {Execute ...} through the
 * inherited socket methods, and turns the replies into an IWDictionary, a DataTable or a string.
 * Blocking methods clear a result field, call Send, arm IWReceive, then loop on Wait until
 * IWProcessResponse fills that field or IsConnected turns false. ASync methods instead leave
 * IWProcessResponse to raise a handler or an event. _RecieveMode and the _rec fields are shared by
 * every request, so the mode set by the latest Get call decides how the next reply is delivered.
 * IWProcessResponse re-arms IWReceive after each reply, so a receive stays pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Data;
using System.Xml;

namespace SYTAREX.Services
{
    public class IWSocketService : SocketService
    {
        #region Properties

        /// <summary>
        /// Stored by IWGetVariablesASync. Once set, it takes precedence over the
        /// IWGetVariblesReceived event for value replies, and it stays until another call replaces
        /// it.
        /// </summary>
        private IWGetVariblesReceivedDelegate _IWGetVariblesReceivedHandler;
        /// <summary>
        /// Checked before the IWGetTableReceived event when an xmltable reply arrives in ASync
        /// mode.
        /// </summary>
        private IWGetTableReceivedDelegate _IWGetTableReceivedHandler;

        /// <summary>
        /// These are result slots for the blocking calls: IWProcessResponse writes them, and null
        /// means no reply has arrived yet.
        /// </summary>
        private IWDictionary _recVariables;
        private DataTable _recTable;
        private string _recExecuteResponse;

        /// <summary>
        /// Set by IWSetVariablesComplete when the send callback fires; IWSetVariables polls it.
        /// </summary>
        private bool _isSendComplete;

        /// <summary>
        /// Chooses delivery in IWProcessResponse: Sync stores into a result field, ASync raises a
        /// handler or an event. It starts as ASync.
        /// </summary>
        private RecieveModes _RecieveMode = RecieveModes.ASync;

        private enum RecieveModes
        {
            Sync = 0,
            ASync = 1
        }

        #endregion

        #region Events

        public delegate void IWGetVariblesReceivedDelegate(IWDictionary Variables);
        public delegate void IWGetTableReceivedDelegate(DataTable dt);
        public delegate void IWMessageReceivedDelegate(string Message);

        public event IWGetVariblesReceivedDelegate IWGetVariblesReceived;
        public event IWGetTableReceivedDelegate IWGetTableReceived;
        /// <summary>
        /// Raised only for replies whose header is neither value nor xmltable, and it receives the
        /// header rather than the data.
        /// </summary>
        public event IWMessageReceivedDelegate IWMessageReceived;

        #endregion

        #region Methods - Set / Get / Execute

        public void IWExecuteASync(string Command)
        {
            IWExecuteASync(null, Command);
        }

        /// <summary>
        /// The command carries the /nr flag, which SetCommand adds when no response is requested,
        /// so nothing waits for a reply; Wait is called once after Send.
        /// </summary>
        public void IWExecuteASync(DataSentCallback callback, string Command)
        {
            string msg = string.Format("{{Execute /nr, {0}}}", Command);
            Send(callback, msg);
            Wait();
        }

        /// <summary>
        /// Unlike IWExecuteASync, this command has no /nr flag. _recExecuteResponse is cleared
        /// before sending so the loop waits for a fresh reply rather than an older one.
        /// </summary>
        public string IWExecute(string Command)
        {
            string msg = string.Format("{{Execute {0}}}", Command);
            _recExecuteResponse = null;
            Send(null, msg);
            IWReceive();

            while (_recExecuteResponse == null && IsConnected())
            {
                Wait();
            }

            // Keeps only the text after the first comma. Example: data "ok, 42" returns "42", and
            // data without a comma is returned whole; null means the connection dropped before a
            // reply.
            if (_recExecuteResponse != null && _recExecuteResponse.Contains(","))
            {
                _recExecuteResponse = _recExecuteResponse.Substring(_recExecuteResponse.IndexOf(",") + 1).Trim();
            }
            return _recExecuteResponse;
        }

        /// <summary>
        /// Blocks until the send callback fires, not until a reply arrives; the default SetCommand
        /// includes /nr.
        /// </summary>
        public void IWSetVariables(params string[] Variables)
        {
            string msg = new IWDictionary(Variables).SetCommand();
            _isSendComplete = false;
            Send(IWSetVariablesComplete, msg);

            while (!_isSendComplete && IsConnected())
            {
                Wait();
            }
        }

        private void IWSetVariablesComplete()
        {
            _isSendComplete = true;
        }

        /// <summary>
        /// Set process variables on the IWs.
        /// </summary>
        /// <param name="Variables">Pairs of variable names and their values.</param>
        public void IWSetVariablesASync(params string[] Variables)
        {
            IWSetVariablesASync(null, Variables);
        }

        /// <summary>
        /// Does not wait for the callback; Wait is called once after Send.
        /// </summary>
        public void IWSetVariablesASync(DataSentCallback callback, params string[] Variables)
        {
            string msg = new IWDictionary(Variables).SetCommand();

            Send(callback, msg);
            Wait();
        }

        public void IWSetVariablesASync(IWDictionary Variables)
        {
            IWSetVariablesASync(null, Variables);
        }

        public void IWSetVariablesASync(DataSentCallback callback, IWDictionary Variables)
        {
            string msg = Variables.SetCommand();
            Send(callback, msg);
            Wait();
        }

        public void IWSetVariablesASync(List<IWVariable> Variables)
        {
            IWSetVariablesASync(null, Variables);
        }

        /// <summary>
        /// Builds the same shape as SetCommand from IWVariable.Join output. Example: [A=1, B=2]
        /// gives "{Set /nr, A = 1, B = 2}", and an empty list gives "{Set /nr}".
        /// </summary>
        public void IWSetVariablesASync(DataSentCallback callback, List<IWVariable> Variables)
        {
            StringBuilder msg = new StringBuilder();

            foreach (var variable in Variables)
            {
                msg.Append(string.Format(", {0}", variable.Join()));
            }

            string cmd = string.Format("{{Set /nr{0}}}", msg);
            Send(callback, cmd);
            Wait();
        }

        /// <summary>
        /// Retrieve the current values of process variables.  When values are received IWGetVariblesReceivedHandler will be fired.
        /// </summary>
        /// <param name="IWGetVariblesReceivedHandler">The callback to fire when a response is received.</param>
        /// <param name="Variables">The names of the variables to retrieve.</param>
        public void IWGetVariablesASync(IWGetVariblesReceivedDelegate IWGetVariblesReceivedHandler, params string[] Variables)
        {
            // The stored handler also receives later value replies in ASync mode, including ones
            // triggered by other calls; passing null falls back to the event.
            _IWGetVariblesReceivedHandler = IWGetVariblesReceivedHandler;
            // Names are joined with bare commas: ("A","B") gives "{get A,B}".
            string msg = string.Format("{{get {0}}}", string.Join(",", Variables));
            _RecieveMode = RecieveModes.ASync;
            Send(null, msg);
            Wait();
            Receive(IWProcessResponse);
        }

        /// <summary>
        /// Leaves the stored handler unchanged, so a handler from an earlier call still wins over
        /// the event.
        /// </summary>
        public void IWGetVariablesASync(params string[] Variables)
        {
            string msg = string.Format("{{get {0}}}", string.Join(",", Variables));
            _RecieveMode = RecieveModes.ASync;
            Send(null, msg);
            Wait();
            Receive(IWProcessResponse);
        }

        /// <summary>
        /// _recVariables is cleared first so the loop waits for this reply. Returns null if the
        /// connection drops before a value reply arrives.
        /// </summary>
        public IWDictionary IWGetVariables(params string[] Variables)
        {
            string msg = string.Format("{{get {0}}}", string.Join(",", Variables));
            _RecieveMode = RecieveModes.Sync;
            _recVariables = null;
            Send(null, msg);
            Wait();
            IWReceive();

            while (_recVariables == null && IsConnected())
            {
                Wait();
            }
            return _recVariables;
        }

        /// <summary>
        /// Returns the first value of the reply dictionary, or "" when no reply arrived or the
        /// reply held no name=value item. Dictionary enumeration order is not specified, so with
        /// several pairs the chosen value is not defined.
        /// </summary>
        public string IWGetVariable(string Variable)
        {
            string msg = string.Format("{{get {0}}}", Variable);
            _RecieveMode = RecieveModes.Sync;
            _recVariables = null;
            Send(null, msg);
            Wait();
            IWReceive();

            while (_recVariables == null && IsConnected())
            {
                Wait();
            }

            if (_recVariables == null)
                return "";
            foreach (string responseValue in _recVariables.Values)
            {
                return responseValue;
            }
            return "";
        }

        /// <summary>
        /// Raised by IWGetVariablesASync when values arrive from the IW.
        /// </summary>
        protected void SafeRaiseIWGetVariblesReceived(IWGetVariblesReceivedDelegate Event, IWDictionary Variables)
        {
            // Calls each subscriber separately, marshalling onto its thread through
            // ISynchronizeInvoke.Invoke when InvokeRequired. An exception from one subscriber is
            // swallowed so the rest still run.
            if (Event != null)
            {
                foreach (IWGetVariblesReceivedDelegate a in Event.GetInvocationList())
                {
                    ISynchronizeInvoke target = a.Target as ISynchronizeInvoke;

                    try
                    {
                        if (target != null && target.InvokeRequired)
                            target.Invoke(a, new object[] { Variables });
                        else
                            a(Variables);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Sends the same get command as for variables; only an xmltable header routes the reply
        /// into _recTable. A blank XML reply leaves _recTable null, so the loop keeps waiting for
        /// another reply.
        /// </summary>
        public DataTable IWGetTable(string ExposedName)
        {
            string msg = string.Format("{{get {0}}}", ExposedName);
            _RecieveMode = RecieveModes.Sync;
            _recTable = null;
            Send(null, msg);
            Wait();
            IWReceive();

            while (_recTable == null && IsConnected())
            {
                Wait();
            }
            return _recTable;
        }

        /// <summary>
        /// Retrieves the latest version of a specified table.  IWGetTableReceived is raised as the result arrives.
        /// </summary>
        /// <param name="ExposedName">The exposed name of the table.</param>
        public void IWGetTableASync(string ExposedName)
        {
            string msg = string.Format("{{get {0}}}", ExposedName);
            _RecieveMode = RecieveModes.ASync;
            Send(null, msg);
            Wait();
            Receive(IWProcessResponse);
        }

        /// <summary>
        /// Uses the same per-subscriber marshalling and exception swallowing as
        /// SafeRaiseIWGetVariblesReceived.
        /// </summary>
        protected void SafeRaiseIWGetTableReceived(IWGetTableReceivedDelegate Event, DataTable dt)
        {
            if (Event != null)
            {
                foreach (IWGetTableReceivedDelegate a in Event.GetInvocationList())
                {
                    ISynchronizeInvoke target = a.Target as ISynchronizeInvoke;

                    try
                    {
                        if (target != null && target.InvokeRequired)
                            target.Invoke(a, new object[] { dt });
                        else
                            a(dt);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Arms Receive with IWProcessResponse as the callback. IWProcessResponse calls this again
        /// after each reply.
        /// </summary>
        public void IWReceive()
        {
            Receive(IWProcessResponse);
        }

        #endregion

        #region Message Parsing

        /// <summary>
        /// Runs for each received message: it parses GetCurrentData, routes value and xmltable
        /// replies by _RecieveMode, and on every path sets _waitHandle and re-arms IWReceive.
        /// </summary>
        private void IWProcessResponse()
        {
            string header;
            string data;

            if (ParseIWMessage(GetCurrentData(), out header, out data))
            {
                // Every parsed reply lands here whatever its header. This includes an empty string
                // for a message that matched no format, which also ends the IWExecute wait.
                _recExecuteResponse = data;

                if (header == "value")
                {
                    // Example: data "A = 1, B = 2" gives A→"1" and B→"2". Items without '=' are
                    // skipped, and a repeated name makes Add throw.
                    var variables = new IWDictionary(new string[0]);
                    foreach (string item in data.Split(','))
                    {
                        if (!item.Contains("="))
                            continue;
                        string name = item.Substring(0, item.IndexOf("=")).Trim();
                        string value = item.Substring(item.IndexOf("=") + 1).Trim();
                        variables.Add(name, value);
                    }

                    // Sync stores the result for the waiting caller. Otherwise a stored per-call
                    // handler wins over the public event, and with neither the values are dropped.
                    if (_RecieveMode == RecieveModes.Sync)
                    {
                        _recVariables = variables;
                    }
                    else if (_IWGetVariblesReceivedHandler != null)
                    {
                        SafeRaiseIWGetVariblesReceived(_IWGetVariblesReceivedHandler, variables);
                    }
                    else if (IWGetVariblesReceived != null)
                    {
                        SafeRaiseIWGetVariblesReceived(IWGetVariblesReceived, variables);
                    }
                }
                else if (header == "xmltable")
                {
                    // The table is parsed only on the branch that uses it, with the same
                    // precedence as value replies.
                    if (_RecieveMode == RecieveModes.Sync)
                    {
                        _recTable = ParseIWXMLTable(data);
                    }
                    else if (_IWGetTableReceivedHandler != null)
                    {
                        SafeRaiseIWGetTableReceived(_IWGetTableReceivedHandler, ParseIWXMLTable(data));
                    }
                    else if (IWGetTableReceived != null)
                    {
                        SafeRaiseIWGetTableReceived(IWGetTableReceived, ParseIWXMLTable(data));
                    }
                }
                else if (IWMessageReceived != null)
                {
                    // The wait handle and next receive are set up before raising, so a slow
                    // subscriber does not delay them. Without a subscriber, such replies fall
                    // through to the shared tail below.
                    _waitHandle.Set();
                    IWReceive();
                    SafeRaiseMessageReceived(IWMessageReceived, header);
                    return;
                }
            }

            // This is the shared tail for value and xmltable replies and for other headers that
            // have no subscriber.
            _waitHandle.Set();
            IWReceive();
        }

        protected void SafeRaiseMessageReceived(IWMessageReceivedDelegate Event, string Message)
        {
            if (Event != null)
            {
                foreach (IWMessageReceivedDelegate a in Event.GetInvocationList())
                {
                    ISynchronizeInvoke target = a.Target as ISynchronizeInvoke;

                    try
                    {
                        if (target != null && target.InvokeRequired)
                            target.Invoke(a, new object[] { Message });
                        else
                            a(Message);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Splits a reply into a header and data, and always returns true.
        /// </summary>
        private bool ParseIWMessage(string Message, out string Command, out string Data)
        {
            Command = "";
            Data = "";

            Message = Message.Trim();

            //First check for an XML message
            if (Message.StartsWith("{XML"))
            {
                // XML replies are recognized by prefix alone. Data is everything from the first
                // '<', so a reply with no '<' yields empty data and ParseIWXMLTable returns null.
                Command = "xmltable";

                if (Message.Contains("<"))
                    Data = Message.Substring(Message.IndexOf("<"));

                return true;
            }

            //Now see if it conforms to the standard {Command Data}
            if (Message.Length > 0 && Message[0] == '{' && Message[Message.Length - 1] == '}')
            {
                Message = Message.Substring(1, Message.Length - 2);

                if (Message.Contains(" "))
                {
                    // Example: "{Value A = 1, B = 2}" gives header "value" and data "A = 1, B =
                    // 2". The header is lowercased so IWProcessResponse can compare it with
                    // "value".
                    Command = Message.Substring(0, Message.IndexOf(" ")).Trim().ToLower();
                    Data = Message.Substring(Message.IndexOf(" ")).Trim();
                    return true;
                }
            }

            //Not sure what it is...just send it back
            Command = Message;
            // Example: "{ok}" has no space, so its braces are already stripped and "ok" becomes
            // the header without lowercasing. Text not in braces comes back whole, and Data stays
            // empty.
            return true;
        }

        /// <summary>
        /// Builds one column per Property element whose Style is 2, named by its Name attribute,
        /// with each child element's text as that column's values in row order. Any parse or lookup
        /// failure is swallowed and the partly built table is returned.
        /// </summary>
        private DataTable ParseIWXMLTable(string Data)
        {
            if (Data.Trim().Length == 0)
                return null;

            DataTable dt = new DataTable();

            try
            {
                XmlDocument xml = new XmlDocument();
                // With no resolver, LoadXml does not fetch external resources referenced by the
                // XML.
                xml.XmlResolver = null;
                xml.LoadXml(Data.Trim());

                Dictionary<string, List<string>> properties = new Dictionary<string, List<string>>();

                foreach (XmlNode node in xml.SelectNodes("//Property[@Style='2']"))
                {
                    if (node is XmlElement)
                    {
                        XmlElement element = (XmlElement)node;

                        dt.Columns.Add(element.GetAttribute("Name"));
                        List<string> values = new List<string>();

                        foreach (XmlElement child in node.ChildNodes)
                            values.Add(child.InnerText);

                        properties.Add(element.GetAttribute("Name"), values);
                    }

                }

                // The row count comes from the first column. Example: A with values 1,2 and B with
                // 3,4 give rows (1,3) and (2,4). With no matching Property, Columns[0] throws and
                // an empty table is returned; a column shorter than the first throws mid-row,
                // keeping the rows added so far.
                int count = properties[dt.Columns[0].ColumnName].Count;

                for (int row = 0; row < count; row++)
                {
                    DataRow dr = dt.NewRow();

                    foreach (string s in properties.Keys)
                    {
                        dr[s] = properties[s][row];
                    }

                    dt.Rows.Add(dr);
                }
            }
            catch (Exception)
            {

            }

            return dt;
        }

        #region IW Message Constructors

        /// <summary>
        /// Example: [A=1, B=2] gives "{Set /nr, A = 1, B = 2}"; an empty list gives "{Set /nr, }".
        /// </summary>
        public string CreateSetMessage(List<IWVariable> variableList)
        {
            StringBuilder variables = new StringBuilder();
            foreach (var v in variableList)
            {
                if (variables.Length > 0)
                {
                    variables.Append(", ");
                }

                variables.Append(v.Join());
            }

            return "{Set /nr, " + variables + "}";
        }

        public string CreateSetMessage(IWVariable variable)
        {
            var variables = new List<IWVariable>();
            variables.Add(variable);

            return CreateSetMessage(variables);
        }

        /// <summary>
        /// Example: [A, B] gives "{Get A, B}" with names only, comma-space separated, unlike the
        /// "{get A,B}" built by the Get methods.
        /// </summary>
        public string CreateGetMessage(List<IWVariable> variableList)
        {
            StringBuilder variables = new StringBuilder();
            foreach (var v in variableList)
            {
                if (variables.Length > 0)
                {
                    variables.Append(", ");
                }

                variables.Append(v.Name);
            }

            return "{Get " + variables + "}";
        }

        public string CreateGetMessage(IWVariable variable)
        {
            var variables = new List<IWVariable>();
            variables.Add(variable);

            return CreateGetMessage(variables);
        }

        #endregion

        #region IW Message Parsers

        /// <summary>
        /// Returns an empty list unless ValidateValueMessage accepts the text; the substring drops
        /// the leading six characters and the last one. Example: "{Value A = 1, B = 2}" gives A/1
        /// and B/2, and an item with no '=' yields a variable with empty Name and Value.
        /// </summary>
        public List<IWVariable> ParseValueMessage(string message)
        {
            var results = new List<IWVariable>();

            if (!ValidateValueMessage(message))
            {
                return results;
            }

            // Remove the {Value and the }
            message = message.Substring(6, message.Length - 7);

            var valueItems = message.Split(',');

            foreach (var valueItem in valueItems)
            {
                var variable = new IWVariable();
                variable.Split(valueItem);
                results.Add(variable);
            }

            return results;
        }

        /// <summary>
        /// Returns everything after the first ']', or "" when there is none or it is the first
        /// character. Example: "x[t]&lt;a/&gt;" gives "&lt;a/&gt;".
        /// </summary>
        public string ParseXMLMessage(string message)
        {
            string result = "";

            int loc = message.IndexOf("]");

            if (loc > 0)
            {
                result = message.Substring(loc + 1);
            }

            return result;
        }

        /// <summary>
        /// Substring(1, loc) drops the first character and keeps text up to the first space, which
        /// Trim then removes. Example: "{Value A = 1}" gives "Value"; a space at index 0 or 1, or
        /// no space, gives "".
        /// </summary>
        public string GetMessageHeader(string message)
        {
            int loc = message.IndexOf(" ");

            if (loc < 2)
                return "";

            return message.Substring(1, loc).Trim();
        }

        #endregion

        /// <summary>
        /// Requires at least 10 characters and a case-sensitive "Value" at indexes 1 to 5; the
        /// first character is not checked.
        /// </summary>
        private bool ValidateValueMessage(string message)
        {
            if (message.Length < 10)
            {
                return false;
            }

            string header = message.Substring(1, 5);

            if (header != "Value")
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
