/*
 * Opens a new Outlook mail window, with or without a file attached, filled in with recipient,
 * subject and body for the user to finish and send. Both methods create the application object
 * through COM activation and show any failure in an error message box instead of throwing.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;

namespace SYTAREX.Services
{
    public static class OutlookHelper
    {
        public static void NewEMailWithAttachment(string To, string Subject, string Body, string AttachmentFileName)
        {
            try
            {
                // Creates the COM object for this class ID and casts it to the Outlook Application
                // interface; a failure here lands in the catch below.
                Microsoft.Office.Interop.Outlook.Application Outlook = (Microsoft.Office.Interop.Outlook.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
                MailItem mail = (MailItem)Outlook.CreateItem(OlItemType.olMailItem);
                // An empty To leaves the recipients empty; a null To throws and is reported
                // through the message box.
                if (To.Length > 0)
                    mail.Recipients.Add(To);
                mail.Subject = Subject;
                mail.Body = Body;
                string source = AttachmentFileName;
                string displayName = "Attachment";
                int position = 1;
                // The attachment goes one past the body text, e.g. a 10-character body gives
                // position 11.
                if (mail.Body != null)
                    position = mail.Body.Length + 1;
                int attachType = (int)Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue;
                mail.Attachments.Add(source, attachType, position, displayName);
                // Display(false) shows the window without waiting for it to close, so the method
                // returns at once.
                mail.Display(false);
                mail = null;
                Outlook = null;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Outlook", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        public static void NewEMail(string To, string Subject, string Body)
        {
            try
            {
                Microsoft.Office.Interop.Outlook.Application Outlook = (Microsoft.Office.Interop.Outlook.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
                MailItem mail = (MailItem)Outlook.CreateItem(OlItemType.olMailItem);
                if (To.Length > 0)
                    mail.Recipients.Add(To);
                mail.Subject = Subject;
                mail.Body = Body;
                mail.Display(false);
                mail = null;
                Outlook = null;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Outlook", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }
    }
}
