/*
 * A mail message handed to the user's mail client through Simple MAPI. ShowDialog passes the
 * subject, body, recipients and attached files to MAPISendMail in MAPI32.DLL and lets the client
 * show its send dialog, where the user can change the message before sending it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SYTAREX.Services
{
    public class MapiMailMessage
    {
        /// <summary>
        /// Simple MAPI's recipient classes.
        /// </summary>
        public enum RecipientType
        {
            To = 1,
            CC = 2,
            BCC = 3
        }

        private string _subject;
        private string _body;
        public RecipientCollection Recipients = new RecipientCollection();
        /// <summary>
        /// Paths of the files to attach.
        /// </summary>
        public List<string> Files = new List<string>();

        public MapiMailMessage(string subject, string body)
        {
            _subject = subject;
            _body = body;
        }

        /// <summary>
        /// Opens the mail client's send dialog for this message and returns when it closes.
        /// </summary>
        public void ShowDialog()
        {
            MAPIHelperInterop.MapiMessage message = new MAPIHelperInterop.MapiMessage();
            using (RecipientCollection.InteropRecipientCollection interopRecipients = Recipients.GetInteropRepresentation())
            {
                message.Subject = _subject;
                message.NoteText = _body;
                message.Recipients = interopRecipients.Handle;
                message.RecipientCount = Recipients.Count;

                int fileSize = Marshal.SizeOf(typeof(MAPIHelperInterop.MapiFileDesc));
                IntPtr files = IntPtr.Zero;
                if (Files.Count > 0)
                {
                    files = Marshal.AllocHGlobal(Files.Count * fileSize);
                    for (int i = 0; i < Files.Count; i++)
                    {
                        MAPIHelperInterop.MapiFileDesc file = new MAPIHelperInterop.MapiFileDesc();
                        file.Position = -1;
                        file.PathName = Files[i];
                        Marshal.StructureToPtr(file, (IntPtr)((long)files + i * fileSize), false);
                    }
                }
                message.Files = files;
                message.FileCount = Files.Count;

                try
                {
                    MAPIHelperInterop.MAPISendMail(IntPtr.Zero, IntPtr.Zero, message,
                        MAPIHelperInterop.MAPI_LOGON_UI | MAPIHelperInterop.MAPI_DIALOG, 0);
                }
                finally
                {
                    for (int i = 0; i < Files.Count; i++)
                        Marshal.DestroyStructure((IntPtr)((long)files + i * fileSize), typeof(MAPIHelperInterop.MapiFileDesc));
                    if (files != IntPtr.Zero)
                        Marshal.FreeHGlobal(files);
                }
            }
        }

        /// <summary>
        /// The structures and the call of Simple MAPI, laid out as MAPI32.DLL takes them.
        /// </summary>
        internal class MAPIHelperInterop
        {
            public const int MAPI_LOGON_UI = 0x1;
            public const int MAPI_DIALOG = 0x8;

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            public class MapiMessage
            {
                public int Reserved;
                public string Subject;
                public string NoteText;
                public string MessageType;
                public string DateReceived;
                public string ConversationID;
                public int Flags;
                public IntPtr Originator;
                public int RecipientCount;
                public IntPtr Recipients;
                public int FileCount;
                public IntPtr Files;
            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            public class MapiRecipDesc
            {
                public int Reserved;
                public int RecipientClass;
                public string Name;
                public string Address;
                public int eIDSize;
                public IntPtr EntryID;
            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            public class MapiFileDesc
            {
                public int Reserved;
                public int Flags;
                public int Position;
                public string PathName;
                public string FileName;
                public IntPtr FileType;
            }

            [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
            public static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);
        }
    }
}
