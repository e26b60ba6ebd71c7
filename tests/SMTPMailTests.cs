/*
 * Sends SMTPMail messages to an aiosmtpd server that python3 runs on a free loopback port, then
 * reads what the server stored, one file per message, from the new folder of its Maildir.
 * SmtpServerFixture starts the server once for the whole test class and deletes the Maildir when
 * it is disposed. Each test's constructor empties the new folder first, so messages left by an
 * earlier test do not count.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SYTAREX.Services;
using Xunit;

/// <summary>
/// A real SMTP server from Debian's packages (python3-aiosmtpd) on a free port of 127.0.0.1,
/// storing each message it receives in a Maildir.
/// </summary>
public class SmtpServerFixture : IDisposable
{
    /// <summary>
    /// The port is chosen before the server starts; StandIns.Start then waits until it accepts
    /// connections.
    /// </summary>
    public readonly int Port = StandIns.FreePort();
    public readonly string MailDir = Path.Combine(Path.GetTempPath(), "smtp-" + Guid.NewGuid().ToString("N"));
    readonly Process _server;

    public SmtpServerFixture()
    {
        _server = StandIns.Start("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + Port + " -c aiosmtpd.handlers.Mailbox " + MailDir, Port);
    }

    /// <summary>
    /// The messages received since the last call, oldest first, once at least count have come
    /// (or after 10 s).
    /// </summary>
    public string[] TakeMessages(int count)
    {
        // Polls every 100 ms, at most 100 times, so about 10 s, until count files exist; a count
        // of 0 returns after the first look.
        string[] files = Directory.GetFiles(Path.Combine(MailDir, "new"));
        for (int wait = 0; files.Length < count && wait < 100; wait++)
        {
            System.Threading.Thread.Sleep(100);
            files = Directory.GetFiles(Path.Combine(MailDir, "new"));
        }
        // Sorting by last write time returns the messages oldest first.
        files = files.OrderBy(File.GetLastWriteTimeUtc).ToArray();
        string[] messages = files.Select(File.ReadAllText).ToArray();
        // Deleting the files that were read makes the next call return only messages that arrive
        // after this one.
        foreach (string file in files)
            File.Delete(file);
        return messages;
    }

    public void Dispose()
    {
        StandIns.Stop(_server);
        Directory.Delete(MailDir, true);
    }
}

public class SMTPMailTests : IClassFixture<SmtpServerFixture>
{
    readonly SmtpServerFixture _server;

    public SMTPMailTests(SmtpServerFixture server)
    {
        _server = server;
        // Takes away any messages left over from earlier tests in the class.
        _server.TakeMessages(0);
    }

    SMTPMail Mail(string to)
    {
        SMTPMail mail = new SMTPMail();
        mail.SMTPServer = "127.0.0.1";
        mail.SMTPPort = _server.Port;
        mail.MailFrom = "plant@sytarex.example";
        mail.MailTo = to;
        mail.MailSubject = "Pump report";
        mail.MailBody = "All pumps running.";
        return mail;
    }

    [Fact]
    public void SendDeliversOneMessageWithItsFields()
    {
        Assert.True(Mail("operator@sytarex.example").Send());

        string message = Assert.Single(_server.TakeMessages(1));
        // Only the From: header line is searched, so the sender address has to be in that header.
        Assert.Contains("plant@sytarex.example", message.Split('\n').First(l => l.StartsWith("From:")));
        Assert.Contains("To: operator@sytarex.example", message);
        Assert.Contains("Subject: Pump report", message);
        Assert.Contains("text/plain", message);
        Assert.Contains("All pumps running.", message);
    }

    [Fact]
    public void SendToManyDeliversOneMessageEach()
    {
        DataTable table = new DataTable();
        table.Columns.Add("Address");
        table.Rows.Add("c@sytarex.example");

        // One call sends to each address in the array; the other sends to the address in the
        // table's single row.
        Assert.True(Mail("").Send(new[] { "a@sytarex.example", "b@sytarex.example" }));
        Assert.True(Mail("").Send(table));

        // X-RcptTo, added by aiosmtpd's Mailbox handler, carries each message's envelope
        // recipient; sorting makes the result independent of which message arrived first.
        string[] recipients = _server.TakeMessages(3).Select(m => m.Split('\n').First(l => l.StartsWith("X-RcptTo:")).Trim()).OrderBy(r => r).ToArray();
        Assert.Equal(new[] { "X-RcptTo: a@sytarex.example", "X-RcptTo: b@sytarex.example", "X-RcptTo: c@sytarex.example" }, recipients);
    }

    [Fact]
    public void HTMLBodyIsSentAsHtml()
    {
        SMTPMail mail = Mail("operator@sytarex.example");
        mail.HTMLBody = true;
        mail.MailBody = "<b>All pumps running.</b>";

        Assert.True(mail.Send());

        string message = Assert.Single(_server.TakeMessages(1));
        Assert.Contains("text/html", message);
        Assert.Contains("<b>All pumps running.</b>", message);
    }

    [Fact]
    public void EmptyRecipientSendsNothing()
    {
        // An empty MailTo, or an empty recipient passed to the three-argument Send, returns false.
        Assert.False(Mail("").Send());
        Assert.False(Mail("x@sytarex.example").Send("", "Subject", "Message"));

        // TakeMessages(0) does not wait, so this only shows that nothing had arrived by the time
        // it ran.
        Assert.Empty(_server.TakeMessages(0));
    }

    [Fact]
    public void RefusedConnectionSurfacesAsAnException()
    {
        SMTPMail mail = Mail("operator@sytarex.example");
        // A port just released by FreePort has nothing listening on it, so the connection is
        // refused.
        mail.SMTPPort = StandIns.FreePort();
        // With SendAsync off, the test expects the failure to come out of Send itself, as an
        // exception of any type.
        mail.SendAsync = false;

        Assert.ThrowsAny<Exception>(() => mail.Send());
    }
}
