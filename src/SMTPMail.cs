using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System;
using System.Net;
using System.Net.Mail;
using System.Windows.Forms;

namespace SYTAREX.Services
{
    public class SMTPMail
    {
        protected bool _blnSMTPSSL = false;
        private bool _blnHTMLBody = false;
        protected string _strFrom = "sender@mailhost.example";
        private string _strTo = "";
        private string _strSubject = "";
        private string _strBody = "";
        protected string _strSMTPServer = "smtp.mailhost.example";
        protected int _intSMTPPort = 2525;
        protected string _strSMTPUsername = "sender@mailhost.example";
        protected string _strSMTPPassword = "<SMTP_PASSWORD>";
        private bool _blnSendAsync = true;
        private bool _blnTryAgianOnFailure = true;
        private int _intTryAgainDelayTime = 10000;
        protected string _strCurrentUserEmail = "";
        public bool DebugOn = true;

        public SMTPMail()
        { 
        }

        /// <summary>
        /// Who to send the mail from (required)
        /// </summary>
        public string MailFrom
        {
            get
            {
                return this._strFrom;
            }
            set
            {
                this._strFrom = value;
            }
        }

        /// <summary>
        /// Who to send the mail to (required)
        /// </summary>
        public string MailTo
        {
            get
            {
                return this._strTo;
            }
            set
            {
                this._strTo = value;
            }
        }

        /// <summary>
        /// Subject of the email message (required) <br />
        /// Be sure to change it every time a new message is sent
        /// </summary>
        public string MailSubject
        {
            get
            {
                return this._strSubject;
            }
            set
            {
                this._strSubject = value;
            }
        }

        /// <summary>
        /// Body of the email message (required)
        /// </summary>
        public string MailBody
        {
            get
            {
                return this._strBody;
            }
            set
            {
                this._strBody = value;
            }
        }

        /// <summary>
        /// Name of SMTP server to use (required)
        /// </summary>
        public string SMTPServer
        {
            get
            {
                return this._strSMTPServer;
            }
            set
            {
                this._strSMTPServer = value;
            }
        }

        /// <summary>
        /// Port number of the SMTP server to use (optional: 2525 is default)
        /// </summary>
        public int SMTPPort
        {
            get
            {
                return this._intSMTPPort;
            }
            set
            {
                this._intSMTPPort = value;
            }
        }

        /// <summary>
        /// Username to log in to mail server (required)
        /// </summary>
        public string SMTPUsername
        {
            get
            {
                return this._strSMTPUsername;
            }
            set
            {
                this._strSMTPUsername = value;
            }
        }

        /// <summary>
        /// Password to log n to mail server (required)
        /// </summary>
        public string SMTPPassword
        {
            get
            {
                return this._strSMTPPassword;
            }
            set
            {
                this._strSMTPPassword = value;
            }
        }

        /// <summary>
        /// Use SSL connection to SMTP server (required: false is default)
        /// </summary>
        public bool SMTPSSL
        {
            get
            {
                return this._blnSMTPSSL;
            }
            set
            {
                this._blnSMTPSSL = value;
            }
        }

        /// <summary>
        /// Send mail asynchronously (desirable, but you cannot receive success status)
        /// </summary>
        public bool SendAsync
        {
            get
            {
                return this._blnSendAsync;
            }
            set
            {
                this._blnSendAsync = value;
            }
        }

        /// <summary>
        /// Try again if sending email fails
        /// </summary>
        public bool TryAgianOnFailure
        {
            get
            {
                return this._blnTryAgianOnFailure;
            }
            set
            {
                this._blnTryAgianOnFailure = value;
            }
        }

        /// <summary>
        /// Number of milliseconds to delay before attempting to send email again
        /// </summary>
        public int TryAgainDelayTime
        {
            get
            {
                return this._intTryAgainDelayTime;
            }
            set
            {
                this._intTryAgainDelayTime = value;
            }
        }

        /// <summary>
        /// Set to true to send the body as HTML
        /// </summary>
        public bool HTMLBody
        {
            get
            {
                return this._blnHTMLBody;
            }
            set
            {
                this._blnHTMLBody = value;
            }
        }

        //****************** Functions ********************
        
        /// <summary>
        ///     Send email to a single recipient
        /// </summary>
        public bool Send()
        {
            MailMessage Message = this.InitMailMessage();
            if (!Debugger.IsAttached && this._strTo == this._strCurrentUserEmail)
            {
                return false;
            }

            Message.To.Add(this._strTo);

            return this.Send(Message);
        }
        public bool Send(string[] MailTo)
        {
            foreach (String recipient in MailTo)
            {
                MailMessage Message = this.InitMailMessage();
                Message.To.Add(recipient);
                this.Send(Message);
            }

            return true;
        }
        public bool Send(string MailTo)
        {
            MailMessage Message = this.InitMailMessage();

            Message.To.Clear();
            if (Debugger.IsAttached)
            {
                Message.To.Add(Environment.UserName + "@mailhost.example");
            }
            else
            {
                Message.To.Add(MailTo);
            }

            return this.Send(Message);
        }
        public bool Send(string MailTo, string Subject, string Message)
        {
            if (MailTo.Length == 0)
            {
                return false;
            }

            MailMessage m = this.InitMailMessage();

            m.Subject = Subject;
            m.Body = Message;

            m.To.Clear();
            if (Debugger.IsAttached)
            {
                m.To.Add(Environment.UserName + "@mailhost.example");
            }
            else
            {
                m.To.Add(MailTo);
            }

            return this.Send(m);
        }
        public bool Send(DataTable Table)
        {
            foreach (DataRow r in Table.Rows)
            {
                MailMessage m = this.InitMailMessage();
                m.To.Add(r[0].ToString());

                this.Send(m);
            }

            return true;
        }

        // *************** Protected functions ***************
        private SmtpClient InitSmtpClient()
        {
            SmtpClient ClientNew = new SmtpClient(this._strSMTPServer, this._intSMTPPort);

            ClientNew.Credentials = new NetworkCredential(this._strSMTPUsername, this._strSMTPPassword);
            ClientNew.EnableSsl = this._blnSMTPSSL;

            return ClientNew;
        }
        protected MailMessage InitMailMessage()
        {
            MailMessage Message = new MailMessage();

            MailAddress ma = new MailAddress(this._strFrom, this._strFrom);
            Message.From = ma;
            Message.Subject = this._strSubject;
            Message.Body = this._strBody;
            Message.IsBodyHtml = _blnHTMLBody;

            return Message;
        }
        protected bool Send(MailMessage Message)
        {
            return Send(InitSmtpClient(), Message);
        }
        /// <summary>
        /// Sends the message with the given client, trying again when a mailbox is busy or unavailable
        /// </summary>
        /// <param name="Message">The mail message to be sent</param>
        /// <param name="Client">The mail client to send the message</param>
        private bool Send(SmtpClient Client, MailMessage Message)
        {
            bool isSuccess = true;

            string userToken;
            try
            {
                userToken = "";
                if (this._blnSendAsync)
                {
                    Client.SendAsync(Message, userToken);
                }
                else
                {
                    Client.Send(Message);
                }

                // No exceptions, then everything is ok
            }
            catch (SmtpFailedRecipientsException ex)
            {
                /*
                    For failed recipients, wait the delay time, and then
                    try again with ALL recipients
                */

                for (int i = 0; i < ex.InnerExceptions.Length; i++)
                {
                    isSuccess = false;

                    SmtpStatusCode status = ex.InnerExceptions[i].StatusCode;

                    //if the mailbox is unavailable or busy
                    if (status == SmtpStatusCode.MailboxUnavailable ||
                         status == SmtpStatusCode.MailboxBusy)
                    {
                        try
                        {
                            if (this._blnTryAgianOnFailure)
                            {
                                System.Threading.Thread.Sleep(this._intTryAgainDelayTime);

                                if (this._blnSendAsync)
                                {
                                    //use ALL recipients in the "To"
                                    Client.SendAsync(Message, null);
                                }
                                else
                                {
                                    Client.Send(Message);
                                }
                                isSuccess = true;
                            }
                        }
                        catch
                        {
                            //Assumse failure
                            isSuccess = false;
                        }
                    }
                }
            }

            return isSuccess;
        }

        protected bool CBool(object value)
        {
            try
            {
                return (bool)value;
            }
            catch
            {
            }
            try
            {
                return Boolean.Parse(value.ToString());
            }
            catch
            {
            }
            try
            {
                return (int.Parse(value.ToString()) == 0) ? false : true;
            }
            catch
            {
            }

            return false;
        }
    }
}

/// <summary>
/// This class implements the IComparer interface. It is used on sortable ListView controls to sort the items.
/// </summary>
public class ListViewColumnSorter : System.Collections.IComparer
{
    /// <summary>
    /// Stores the index of the column to compare.
    /// </summary>
    private int ColumnToSort;
    /// <summary>
    /// Stores the order the order the two values are compared.
    /// </summary>
    private SortOrder OrderOfSort;
    /// <summary>
    /// Caseinsensitive comparer object.
    /// </summary>
    private CaseInsensitiveComparer ObjectCompare;

    /// <summary>
    /// Initializes a new instance of the ListViewItemComparer class.
    /// </summary>
    public ListViewColumnSorter()
    {
        // Initialize the column to '0'.
        ColumnToSort = 0;

        // Initialize the sort order to 'none'.
        OrderOfSort = SortOrder.None;

        // Initialize the CaseInsensitiveComparer object.
        ObjectCompare = new CaseInsensitiveComparer();
    }

    /// <summary>
    /// Compares two ListView items.
    /// </summary>
    /// <param name="x">The first object to compare.</param>
    /// <param name="y">The second object to compare.</param>
    /// <returns>The result of comparing "x" and "y".</returns>
    public int Compare(object x, object y)
    {
        int compareResult;
        ListViewItem listviewX, listviewY;

        // Cast objects as ListItems.
        listviewX = (ListViewItem)x;
        listviewY = (ListViewItem)y;

        // Compare the two items.
        compareResult = ObjectCompare.Compare(listviewX.SubItems[ColumnToSort].Text, listviewY.SubItems[ColumnToSort].Text);

        // Evaluate the comparison.
        if (OrderOfSort == SortOrder.Ascending)
        {
            // Compare result will be returned unmodified
            return compareResult;
        }
        else if (OrderOfSort == SortOrder.Descending)
        {
            // Compare result is inverted -- return
            // the inverse of what it is.
            return (-compareResult);
        }
        else
        {
            // Return '0' to indicate that the items are
            // equal and don't need to be sorted.
            return 0;
        }
    }

    /// <summary>
    /// Gets or sets the number of the column to which to apply the sorting operation (Defaults to '0').
    /// </summary>
    public int SortColumn
    {
        set
        {
            ColumnToSort = value;
        }
        get
        {
            return ColumnToSort;
        }
    }

    /// <summary>
    /// Gets or sets the order of sorting to apply (for example, 'Ascending' or 'Descending').
    /// </summary>
    public SortOrder Order
    {
        set
        {
            OrderOfSort = value;
        }
        get
        {
            return OrderOfSort;
        }
    }
}
