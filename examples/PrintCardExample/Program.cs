// Plays the web page's part: Internet Explorer's script creates the printCard control and calls it.
// Usage: mono PrintCardExample.exe <printer> <card holder's name> <card number> [photo.png|photo.jpg]
using System;
using System.IO;

namespace printCardOCX
{
    class Program
    {
        static void Main(string[] args)
        {
            // Missing arguments throw IndexOutOfRangeException; only the photo is optional.
            string printer = args[0], name = args[1], number = args[2];
            printCard card = new printCard();
            Console.WriteLine(card.FunAddTEST(1, 2));
            Console.WriteLine(card.GetPrintersName());

            card.AddFrontdrawString(name, 30, 8, 50, 10, "黑体", 12, "#FF000000", true, 0);
            if (args.Length > 3)
                card.AddFrontdrawBase64Image(Convert.ToBase64String(File.ReadAllBytes(args[3])), 4, 6, 22, 28, 0);
            card.AddFrontdrawQRcode(number, 60, 30, 20, 20, 0);

            card.AddBackdrawBarcode(number, 10, 10, 64, 20, 16, 0);
            card.AddBackdrawString("No. " + number, 10, 36, 64, 8, "黑体", 9, "#FF000000", false, 0);

            // true asks for landscape, the 239 by 159 point card the tests check.
            card.PrintCard(printer, 1, true);
            Console.WriteLine("Card sent to " + printer);
        }
    }
}
