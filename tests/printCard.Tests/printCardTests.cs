/*
 * Drives the printCard control through xUnit the way a page's script would, prints real jobs to
 * the CardPrinter queue, and checks the PostScript left in its output file. Print is the shared
 * path: it clears the file, calls PrintCard while another thread forces garbage collections, waits
 * for the queue to drain, then cuts the file into pages. Images, /Width and BT checks read those
 * pages, while the remaining tests call the control's helper and IObjectSafety methods directly.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using printCardOCX;
using Xunit;

// Print tests share the CardPrinter stand-in's output file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class printCardTests
{
    const string Printer = "CardPrinter";
    const string Output = "/tmp/CardPrinter.ps"; // the queue's file device, see stubs/cardprinter.sh

    // Prints through the control as a page's script does, while the garbage collector runs as it may in the
    // page's process, and returns the PostScript pages CardPrinter received.
    static string[] Print(printCard card, bool landscape = true)
    {
        // Removing the last job's file keeps the wait below from passing on stale output.
        File.Delete(Output);
        var printed = new ManualResetEvent(false);
        // Keeps collecting and running finalizers until PrintCard returns, so the job runs while a
        // collection can happen at any moment.
        var collector = new Thread(() => { while (!printed.WaitOne(0)) { GC.Collect(); GC.WaitForPendingFinalizers(); } });
        collector.Start();
        // Setting the event in finally stops the collector even when PrintCard throws, and Join
        // waits out its last pass.
        try { card.PrintCard(Printer, 1, landscape); } finally { printed.Set(); collector.Join(); }
        var wait = Stopwatch.StartNew();
        // The job counts as done once lpstat lists nothing for the queue and the file exists;
        // after 30 seconds the test fails instead.
        while (Lpstat().Length > 0 || !File.Exists(Output))
        {
            Assert.True(wait.Elapsed < TimeSpan.FromSeconds(30), "CardPrinter did not finish the job");
            Thread.Sleep(100);
        }
        // Each page begins with a %%Page: comment; Skip(1) drops the prologue before the first,
        // leaving one element per printed page.
        return File.ReadAllText(Output).Split(new[] { "%%Page: " }, StringSplitOptions.None).Skip(1).ToArray();
    }

    static string Lpstat()
    {
        var lpstat = Process.Start(new ProcessStartInfo("lpstat", "-o " + Printer) { RedirectStandardOutput = true, UseShellExecute = false });
        string jobs = lpstat.StandardOutput.ReadToEnd();
        lpstat.WaitForExit();
        return jobs.Trim();
    }

    /// <summary>
    /// Counts lines that are exactly the image operator; the tests expect one per picture, QR code
    /// or barcode, and none for text.
    /// </summary>
    static int Images(string page) => Regex.Matches(page, @"^image$", RegexOptions.Multiline).Count;

    static string Png(int width, int height)
    {
        using (var bmp = new Bitmap(width, height))
        using (var graphics = Graphics.FromImage(bmp))
        using (var stream = new MemoryStream())
        {
            // A solid fill gives a PNG of the asked size; only its dimensions matter to the tests.
            graphics.Clear(Color.Red);
            bmp.Save(stream, ImageFormat.Png);
            return Convert.ToBase64String(stream.ToArray());
        }
    }

    [Fact]
    public void FunAddTEST_returns_the_sum() => Assert.Equal(3, new printCard().FunAddTEST(1, 2));

    [Fact]
    public void GetPrintersName_lists_the_card_printer() => Assert.Contains(Printer + ";", new printCard().GetPrintersName());

    [Fact]
    public void Front_prints_one_page_and_back_items_a_second_page_after_it()
    {
        var card = new printCard();
        card.AddFrontdrawString("张三", 30, 8, 50, 10, "黑体", 12, "#FF000000", true, 0);
        card.AddFrontdrawBase64Image(Png(10, 20), 4, 6, 22, 28, 0);
        card.AddFrontdrawQRcode("20261211", 60, 30, 20, 20, 0);
        card.AddFrontdrawBarcode("20261211", 10, 40, 40, 10, 16, 0);
        var pages = Print(card);
        Assert.Single(pages);
        Assert.Equal(3, Images(pages[0]));
        // The 10-pixel-wide PNG shows as /Width 12, matching the two pixels KiRotate adds in its
        // own test.
        Assert.Contains("/Width 12", pages[0]);

        // The first print emptied the lists, so the front now holds only this image turned 90
        // degrees: 20 pixels tall becomes /Width 22.
        card.AddFrontdrawBase64Image(Png(10, 20), 4, 6, 22, 28, 90);
        card.AddBackdrawBarcode("20261211", 10, 10, 64, 20, 16, 0);
        card.AddBackdrawString("No. 20261211", 10, 36, 64, 8, "黑体", 9, "#FF000000", false, 0);
        pages = Print(card);
        Assert.Equal(2, pages.Length);
        Assert.Contains("/Width 22", pages[0]);
        // The back page has the barcode as its one image, BT for the string, and none of the
        // front's picture.
        Assert.Equal(1, Images(pages[1]));
        Assert.Matches("(?m)^BT$", pages[1]);
        Assert.DoesNotContain("/Width 22", pages[1]);
    }

    [Theory]
    [InlineData(true, 239, 159)]
    [InlineData(false, 159, 239)]
    public void PrintCard_clips_to_the_card_in_its_orientation(bool landscape, int width, int height)
    {
        // %%PageBoundingBox gives llx lly urx ury in points; width is urx - llx and height ury -
        // lly, swapped between orientations.
        var box = Regex.Match(Print(new printCard(), landscape)[0], @"%%PageBoundingBox: (\d+) (\d+) (\d+) (\d+)").Groups;
        Assert.Equal(width, int.Parse(box[3].Value) - int.Parse(box[1].Value));
        Assert.Equal(height, int.Parse(box[4].Value) - int.Parse(box[2].Value));
    }

    [Fact]
    public void PrintCard_empties_the_item_lists()
    {
        var card = new printCard();
        card.AddFrontdrawString("front", 0, 0, 20, 10, "黑体", 9, "#FF000000", false, 0);
        card.AddFrontdrawQRcode("front", 0, 0, 20, 20, 0);
        card.AddBackdrawQRcode("back", 0, 0, 20, 20, 0);
        Assert.Equal(2, Print(card).Length);
        // With nothing added since the two-page print, the control still puts out one blank front
        // page.
        var pages = Print(card);
        Assert.Single(pages);
        Assert.Equal(0, Images(pages[0]));
        Assert.DoesNotMatch("(?m)^BT$", pages[0]);
    }

    [Fact]
    public void KiRotate_turns_the_bitmap_with_its_border()
    {
        var turned = new printCard().KiRotate(new Bitmap(100, 50), 90, Color.Transparent);
        // 100x50 turned by 90 degrees is 50x100, and the border adds 2 to each side: 52x102.
        Assert.Equal(new Size(52, 102), turned.Size);
    }

    // IObjectSafety, as Internet Explorer asks it before scripting or initializing the control.
    const string IDispatch = "{00020400-0000-0000-C000-000000000046}";
    const string IPersistPropertyBag = "{37D84F60-42CB-11CE-8135-00AA004BB851}";
    const string IUnknown = "{00000000-0000-0000-C000-000000000046}";

    /// <summary>
    /// supported is 3 for each interface; enabled is 1 for IDispatch, 2 for IPersistPropertyBag,
    /// and IUnknown gets an error result.
    /// </summary>
    [Theory]
    [InlineData(IDispatch, 0, 1)]
    [InlineData(IPersistPropertyBag, 0, 2)]
    [InlineData(IUnknown, unchecked((int)0x80004002), -1)]
    public void GetInterfaceSafetyOptions_answers_per_interface(string iid, int result, int enabled)
    {
        Guid riid = new Guid(iid);
        // enabledOptions starts at -1 so the IUnknown row shows it is not set.
        int supported = 0, enabledOptions = -1;
        Assert.Equal(result, new printCard().GetInterfaceSafetyOptions(ref riid, ref supported, ref enabledOptions));
        Assert.Equal(3, supported);
        Assert.Equal(enabled, enabledOptions);
    }

    [Theory]
    [InlineData(IDispatch, 1, 0)]
    [InlineData(IDispatch, 2, unchecked((int)0x80004005))]
    [InlineData(IPersistPropertyBag, 2, 0)]
    [InlineData(IPersistPropertyBag, 1, unchecked((int)0x80004005))]
    [InlineData(IUnknown, 1, unchecked((int)0x80004002))]
    public void SetInterfaceSafetyOptions_accepts_only_the_interface_kind(string iid, int options, int result)
    {
        Guid riid = new Guid(iid);
        // With mask 3, each interface accepts only its own flag; the other flag gets a different
        // error result, and IUnknown the same one Get returns for it.
        Assert.Equal(result, new printCard().SetInterfaceSafetyOptions(ref riid, 3, options));
    }
}
