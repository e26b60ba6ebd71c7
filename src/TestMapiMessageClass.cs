/*
 * Manual check that opens the mail client's send dialog with one recipient and one attachment,
 * then waits for Enter.
 */
using System;

namespace SYTAREX.Services
{
    public class TestMapiMessageClass
    {
        static void Main(string[] args)
        {
            MapiMailMessage Message = new MapiMailMessage("Test Message", "Test Body");
            Message.Recipients.Add("test@test.example");
            Message.Files.Add("C:\\del.txt");
            Message.ShowDialog();
            Console.ReadLine();
        }
    }
}
