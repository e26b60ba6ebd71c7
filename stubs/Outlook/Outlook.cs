/*
 * Stand-in for the Outlook interop assembly (Microsoft.Office.Interop.Outlook), which is not served
 * here. It holds only the types and members that OutlookHelper calls, so that the library builds.
 * Outlook itself is a COM server that Mono cannot activate: nothing implements these interfaces,
 * and no run or test calls OutlookHelper.
 */
namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olMailItem = 0
    }

    public enum OlAttachmentType
    {
        olByValue = 1
    }

    public interface Application
    {
        object CreateItem(OlItemType ItemType);
    }

    public interface MailItem
    {
        Recipients Recipients { get; }
        Attachments Attachments { get; }
        string Subject { get; set; }
        string Body { get; set; }
        void Display(object Modal);
    }

    public interface Recipients
    {
        object Add(string Name);
    }

    public interface Attachments
    {
        object Add(object Source, object Type, object Position, object DisplayName);
    }
}
