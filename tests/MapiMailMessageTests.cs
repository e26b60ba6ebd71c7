/*
 * Checks what MapiMailMessage hands to MAPI by reading the MAPI32.DLL.log file in the temp folder
 * after ShowDialog, once with every field set and once with no recipients or files.
 */
using System.IO;
using SYTAREX.Services;
using Xunit;

public class MapiMailMessageTests
{
    static string SendAndRead(MapiMailMessage message)
    {
        string log = Path.Combine(Path.GetTempPath(), "MAPI32.DLL.log");
        // The log is deleted first, so each read sees only the entries for this message.
        File.Delete(log);
        message.ShowDialog();
        return File.ReadAllText(log);
    }

    [Fact]
    public void MessageReachesTheMailClientWithEveryField()
    {
        MapiMailMessage message = new MapiMailMessage("Test Message", "Test Body");
        message.Recipients.Add("test@test.example");
        message.Recipients.Add("cc@test.example", "Carbon Copy", MapiMailMessage.RecipientType.CC);
        message.Files.Add("C:\\del.txt");

        Assert.Equal(
            "flags=9\n" +
            "subject=Test Message\n" +
            "body=Test Body\n" +
            "recipients=2\n" +
            "recipient class=1 name=test@test.example address=\n" +
            "recipient class=2 name=Carbon Copy address=cc@test.example\n" +
            "file path=C:\\del.txt\n",
            SendAndRead(message));
    }

    [Fact]
    public void MessageWithoutRecipientsHasNoRecipientBlock()
    {
        string log = SendAndRead(new MapiMailMessage("Alone", "No one"));

        Assert.Contains("recipients=0 (no block)\n", log);
        Assert.DoesNotContain("recipient class", log);
        Assert.DoesNotContain("file path", log);
    }
}
