/*
 * Collects drawing items for the two sides of a card and prints them as a front page followed by
 * an optional back page. Each public Add method appends a text, base64 image, QR code or barcode
 * item to either the front or the back list; nothing is checked until printing. PrintCard then
 * drives a PrintDocument whose PrintPage handler draws the front list on odd pages and the back
 * list on even pages, clearing each list once it is drawn, so items must be added again before
 * every print. Images and codes become bitmaps that KiRotate rotates before they are stretched
 * into the item's rectangle, while text goes through RotateText. The class also answers COM
 * IObjectSafety queries from a host.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ZXing;
using ZXing.QrCode;

namespace printCardOCX
{
    /// <summary>
    /// The instance holds state between calls: Add methods fill its lists and PrintCard empties
    /// them. The same object must therefore receive the Add calls and then the PrintCard call.
    /// </summary>
    [Guid("6F151B97-B972-4112-BEB1-754173BAA80B")]
    public class printCard : IObjectSafety
    {
        #region 实现IObjectSafety 接口
        /// <summary>
        /// These strings are in the braced, upper-case form that riid.ToString("B").ToUpper()
        /// produces, so the switch statements below can match them as plain strings.
        /// </summary>
        private const string _IID_IDispatch         = "{00020400-0000-0000-C000-000000000046}";
        private const string _IID_IDispatchEx       = "{A6EF9860-C720-11D0-9337-00A0C90DCAA9}";
        private const string _IID_IPersistStorage   = "{0000010A-0000-0000-C000-000000000046}";
        private const string _IID_IPersistStream    = "{00000109-0000-0000-C000-000000000046}";
        private const string _IID_IPersistPropertyBag = "{37D84F60-42CB-11CE-8135-00AA004BB851}";
        /// <summary>
        /// These are bit flags; GetInterfaceSafetyOptions ORs them together, giving 3 as the
        /// supported set.
        /// </summary>
        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
        private const int S_OK = 0;
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        #endregion
        //打印卡片定义
        private List<objClass> objfront = new List<objClass>();
        /// <summary>
        /// Both lists keep their items across calls until PrintPage draws and clears them; items
        /// are drawn in the order they were added, so later items paint over earlier ones.
        /// </summary>
        private List<objClass> objback = new List<objClass>();
        /// <summary>
        /// Both flags start true and nothing in this class assigns them again. They decide which
        /// bit the two IObjectSafety methods report or accept.
        /// </summary>
        private bool _fSafeForScripting = true;
        private bool _fSafeForInitializing = true;
        /// <summary>
        /// PrintCard copies its argument here because PrintPage, which runs as an event handler,
        /// has no other way to see the orientation.
        /// </summary>
        private bool Landscape = true;
        /// <summary>
        /// Card size in millimetres, matching the millimetre page unit set in PrintPage. In
        /// landscape the drawing area is 84 wide by 56 high; in portrait the two values swap.
        /// </summary>
        private int cw = 84;//毫米
        private int ch = 56;
        /// <summary>
        /// Counts PrintPage calls since the last PrintCard; its parity picks the side, so 1 draws
        /// the front and 2 draws the back.
        /// </summary>
        private int page = 0;
        public int FunAddTEST(int a, int b) {
            return a+b;
        }
        //获取本机已安装打印机
        public string GetPrintersName() {            
            // Starts as null, so with no installed printers the method returns null. Otherwise
            // each name is followed by a semicolon, e.g. "A;B;", because string concatenation
            // treats the initial null as empty.
            string Names=null;
            foreach (string name in PrinterSettings.InstalledPrinters) { 
                Names += name+";";
            }
            return Names;
        }
        //添加
        /// <param name="str">要绘制的字符串</param>
        /// <param name="x">X坐标</param>
        /// <param name="y">Y坐标</param>
        /// <param name="width">要绘制的字符串的宽度</param>
        /// <param name="height">要绘制的字符串的高度</param>
        /// <param name="fontname">要绘制的字符串的字体名称 黑体</param>
        /// <param name="fontsize">要绘制的字符串的字体大小</param>
        /// <param name="fontcolorRGB">要绘制的字符串的字体的颜色 "#FF000000"</param>
        /// <param name="fontBold">是否加粗</param>
        /// <param name="Rotate">要绘制的字符串的角度,以度为单位</param>
        public bool AddFrontdrawString(string str, int x, int y, int width, int height, string fontname, int fontsize, string fontcolorRGB, bool fontBold, int Rotate)
        {
            // Only stores the values and always returns true. The colour string, font name and
            // size are first used inside PrintPage, so a bad value surfaces there as an exception
            // shown in a message box. x, y, width and height are millimetres, while the Font
            // constructor used later reads fontsize as points.
            objClass obj = new objClass();

            obj.Content = str;
            obj.type = 0;
            obj.x = x;
            obj.y = y;
            obj.width = width;
            obj.height = height;
            obj.fontcolor = fontcolorRGB;
            obj.fontname = fontname;
            obj.fontsize = fontsize;
            obj.fontBold = fontBold;
            obj.Rotate = Rotate;
            objfront.Add(obj);
            return true;
        }
        //添加
        /// <param name="Base64string">要绘制的图片base64</param>
        /// <param name="x">X坐标</param>
        /// <param name="y">Y坐标</param>
        /// <param name="width">图片的宽度</param>
        /// <param name="height">图片的高度</param>
        /// <param name="Rotate">要绘制的图片的角度,以度为单位</param>
        public bool AddFrontdrawBase64Image(string Base64string, int x, int y, int width, int height, int Rotate)
        {
            // The base64 text is stored undecoded and decoded on each print by BytesToBitmap. The
            // picture is stretched to width by height millimetres, whatever its own aspect ratio.
            objClass obj = new objClass();

            obj.Content = Base64string;
            obj.type = 1;
            obj.x = x;
            obj.y = y;
            obj.width = width;
            obj.height = height;
            obj.Rotate = Rotate;
            objfront.Add(obj);
            return true;
        }
        //添加
        /// <param name="text">要绘制的二维码字符串</param>
        /// <param name="x">X坐标</param>
        /// <param name="y">Y坐标</param>
        /// <param name="width">二维码宽度</param>
        /// <param name="height">二维码高度</param>
        /// <param name="Rotate">要绘制的二维码的角度,以度为单位</param>
        public bool AddFrontdrawQRcode(string text, int x, int y, int width, int height, int Rotate)
        {
            // The QR code is rendered at print time as a 500 by 500 pixel bitmap and then scaled
            // into the width by height rectangle.
            objClass obj = new objClass();

            obj.Content = text;
            obj.type = 2;
            obj.x = x;
            obj.y = y;
            obj.width = width;
            obj.height = height;
            obj.Rotate = Rotate;
            objfront.Add(obj);
            return true;
        }
        //添加
        /// <param name="text">要绘制的条码字符串</param>
        /// <param name="x">X坐标</param>
        /// <param name="y">Y坐标</param>
        /// <param name="width">条码宽度</param>
        /// <param name="height">条码高度</param>
        /// <param name="typecode">条码类型,ZXing BarcodeFormat 枚举值</param>
        /// <param name="Rotate">要绘制的条码的角度,以度为单位</param>
        public bool AddFrontdrawBarcode(string text, int x, int y, int width, int height, int typecode, int Rotate)
        {
            // typecode is cast directly to ZXing's BarcodeFormat at print time, so an unknown
            // number or content that the format rejects fails only when printing.
            objClass obj = new objClass();

            obj.Content = text;
            obj.type = 3;
            obj.typecode = typecode;
            obj.x = x;
            obj.y = y;
            obj.width = width;
            obj.height = height;
            obj.Rotate = Rotate;
            objfront.Add(obj);
            return true;
        }
        //添加
        /// <param name="str">要绘制的字符串</param>
        /// <param name="x">X坐标</param>
        /// <param name="y">Y坐标</param>
        /// <param name="width">要绘制的字符串的宽度</param>
        /// <param name="height">要绘制的字符串的高度</param>
        /// <param name="fontname">要绘制的字符串的字体名称 黑体</param>
        /// <param name="fontsize">要绘制的字符串的字体大小</param>
        /// <param name="fontcolorRGB">要绘制的字符串的字体的颜色 "#FF000000"</param>
        /// <param name="fontBold">是否加粗</param>
        /// <param name="Rotate">要绘制的字符串的角度,以度为单位</param>
        public bool AddBackdrawString(string str, int x, int y, int width, int height, string fontname, int fontsize, string fontcolorRGB, bool fontBold, int Rotate)
        {
            // Mirrors AddFrontdrawString but appends to the back list, which is drawn on the
            // second page of the print.
            objClass obj = new objClass();

            obj.Content = str;
            obj.type = 0;
            obj.x = x;
            obj.y = y;
            obj.width = width;
            obj.height = height;
            obj.fontcolor = fontcolorRGB;
            obj.fontname = fontname;
            obj.fontsize = fontsize;
            obj.fontBold = fontBold;
            obj.Rotate = Rotate;
            objback.Add(obj);
            return true;
        }
        //添加
        /// <param name="Base64string">要绘制的图片base64</param>
        /// <param name="x">X坐标</param>
        /// <param name="y">Y坐标</param>
        /// <param name="width">图片的宽度</param>
        /// <param name="height">图片的高度</param>
        /// <param name="Rotate">要绘制的图片的角度,以度为单位</param>
        public bool AddBackdrawBase64Image(string Base64string, int x, int y, int width, int height, int Rotate)
        {
            // Back-side counterpart of AddFrontdrawBase64Image.
            objClass obj = new objClass();

            obj.Content = Base64string;
            obj.type = 1;
            obj.x = x;
            obj.y = y;
            obj.width = width;
            obj.height = height;
            obj.Rotate = Rotate;
            objback.Add(obj);
            return true;
        }
        //添加
        /// <param name="text">要绘制的二维码字符串</param>
        /// <param name="x">X坐标</param>
        /// <param name="y">Y坐标</param>
        /// <param name="width">二维码宽度</param>
        /// <param name="height">二维码高度</param>
        /// <param name="Rotate">要绘制的二维码的角度,以度为单位</param>
        public bool AddBackdrawQRcode(string text, int x, int y, int width, int height, int Rotate)
        {
            // Back-side counterpart of AddFrontdrawQRcode.
            objClass obj = new objClass();

            obj.Content = text;
            obj.type = 2;
            obj.x = x;
            obj.y = y;
            obj.width = width;
            obj.height = height;
            obj.Rotate = Rotate;
            objback.Add(obj);
            return true;
        }
        //添加
        /// <param name="text">要绘制的条码字符串</param>
        /// <param name="x">X坐标</param>
        /// <param name="y">Y坐标</param>
        /// <param name="width">条码宽度</param>
        /// <param name="height">条码高度</param>
        /// <param name="typecode">条码类型,ZXing BarcodeFormat 枚举值</param>
        /// <param name="Rotate">要绘制的条码的角度,以度为单位</param>
        public bool AddBackdrawBarcode(string text, int x, int y, int width, int height, int typecode, int Rotate)
        {
            // Back-side counterpart of AddFrontdrawBarcode.
            objClass obj = new objClass();

            obj.Content = text;
            obj.type = 3;
            obj.typecode = typecode;
            obj.x = x;
            obj.y = y;
            obj.width = width;
            obj.height = height;
            obj.Rotate = Rotate;
            objback.Add(obj);
            return true;
        }
        //打印卡片
        /// <param name="PrintName">打印机名称</param>
        /// <param name="Landscape">true 横向 false 纵向</param>
        public void PrintCard(string PrintName, int Copies, bool Landscape)
        {
            // A fresh PrintDocument is built for each call. The handler is attached before Print
            // and detached afterwards, and the shared lists and page counter carry the data into
            // PrintPage.
            PrintDocument PrintDoc = new PrintDocument();
            PrintDoc.PrintController = new StandardPrintController(); //去掉打印进度条
            PrintDoc.PrintPage += new PrintPageEventHandler(this.PrintPage);
            PrintDoc.PrinterSettings.PrinterName = PrintName;
            // The cast to short wraps values above 32767.
            PrintDoc.PrinterSettings.Copies = (short)Copies;
            PrintDoc.DefaultPageSettings.Landscape = Landscape;
            this.Landscape = Landscape;
            // Resetting the counter makes the first PrintPage call odd, so the front is always the
            // first page of each job.
            this.page = 0;

            // Print raises PrintPage once per page before returning; PrintPage keeps asking for
            // another page through HasMorePages.
            PrintDoc.Print();

            PrintDoc.PrintPage -= new PrintPageEventHandler(this.PrintPage);
            // 释放该打印分页核心
        }
        //页面打印
        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            // From here on every coordinate passed to the Graphics, including cw, ch and the item
            // rectangles, is measured in millimetres.
            e.Graphics.PageUnit = GraphicsUnit.Millimeter;
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            e.Graphics.CompositingQuality = CompositingQuality.HighQuality;

            PaperSize CardSize;
            if (Landscape)
            {
                // Clips to the card rectangle anchored at the page origin, so anything placed
                // outside 84 by 56 mm (or 56 by 84 in portrait) is cut off.
                e.Graphics.Clip = new Region(new Rectangle(0, 0, cw, ch));//设置绘图区域和裁剪绘图区域 
                CardSize = new PaperSize("card", cw, ch);//id,width,height
            }
            else
            {
                e.Graphics.Clip = new Region(new Rectangle(0, 0, ch, cw));//设置绘图区域和裁剪绘图区域 
                CardSize = new PaperSize("card", ch, cw);//id,width,height
            }

            // Paints the card area white before any items are drawn, so the items sit on top of
            // it.
            e.Graphics.FillRegion(new SolidBrush(Color.White), e.Graphics.Clip);//绘图区域填充白色           

            // With Near alignment RotateText places each text so the top-left of its rotated
            // bounding box sits at the item's x, y; the rectangle's width and height are then not
            // used.
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Near;
            RotateText rotateText = new RotateText();
            rotateText.Graphics = e.Graphics;
            try
            {
                // Odd calls draw the front list and even calls draw the back list.
                page++;
                if (page%2>0)
                {
                    foreach (objClass obj in objfront)
                    {
                        if (obj.type == 0)
                        {
                            // FromHtml throws on a string it cannot parse, which ends this page
                            // through the catch below.
                            Color TextColor = ColorTranslator.FromHtml(obj.fontcolor);
                            
                            if (obj.fontBold)
                                rotateText.DrawString(obj.Content, new Font(obj.fontname, obj.fontsize, FontStyle.Bold), new SolidBrush(TextColor), new RectangleF(obj.x, obj.y, obj.width, obj.height), format, obj.Rotate);
                            else
                                rotateText.DrawString(obj.Content, new Font(obj.fontname,obj.fontsize),new SolidBrush(TextColor), new RectangleF(obj.x, obj.y, obj.width, obj.height), format, obj.Rotate);
                        }
                        else if (obj.type == 1)
                        {
                            // Decode, copy into a Bitmap, rotate into a larger bitmap, then
                            // stretch the result into the target rectangle. A 90 degree turn swaps
                            // the bitmap's aspect, so width and height should be given in the
                            // rotated proportions to avoid distortion.
                            Image image = BytesToBitmap(obj.Content);
                            Bitmap png = KiRotate(new Bitmap(image), obj.Rotate, Color.Transparent);
                            e.Graphics.DrawImage(png, new RectangleF(obj.x, obj.y, obj.width, obj.height));
                            png.Dispose();
                        }
                        else if (obj.type == 2)
                        {
                            // Same rotate-and-stretch path as images, starting from the 500 by 500
                            // QR bitmap.
                            Image image = QRCode(obj.Content);
                            Bitmap png = KiRotate(new Bitmap(image), obj.Rotate, Color.Transparent);
                            e.Graphics.DrawImage(png, new RectangleF(obj.x, obj.y, obj.width, obj.height));
                            png.Dispose();
                        }
                        else if (obj.type == 3)
                        {
                            // Same rotate-and-stretch path, starting from the 500 by 500 barcode
                            // bitmap.
                            Image image = Barcode(obj.Content, obj.typecode);
                            Bitmap png = KiRotate(new Bitmap(image), obj.Rotate, Color.Transparent);
                            e.Graphics.DrawImage(png, new RectangleF(obj.x, obj.y, obj.width, obj.height));
                            png.Dispose();
                        }
                    }
                    // The front list is emptied after drawing. If back items exist, a second page
                    // is requested; otherwise HasMorePages keeps its false default and the job
                    // ends after one page.
                    objfront.Clear();
                    if (objback.Count > 0)
                    {
                        e.HasMorePages = true;
                    }
                }
                else {
                    // The back page uses the same per-type drawing as the front.
                    foreach (objClass obj in objback)
                    {
                        if (obj.type == 0)
                        {
                            Color TextColor = ColorTranslator.FromHtml(obj.fontcolor);

                            if (obj.fontBold)
                                rotateText.DrawString(obj.Content, new Font(obj.fontname, obj.fontsize, FontStyle.Bold), new SolidBrush(TextColor), new RectangleF(obj.x, obj.y, obj.width, obj.height), format, obj.Rotate);
                            else
                                rotateText.DrawString(obj.Content, new Font(obj.fontname, obj.fontsize), new SolidBrush(TextColor), new RectangleF(obj.x, obj.y, obj.width, obj.height), format, obj.Rotate);
                        }
                        else if (obj.type == 1)
                        {
                            Image image = BytesToBitmap(obj.Content);
                            Bitmap png = KiRotate(new Bitmap(image), obj.Rotate, Color.Transparent);
                            e.Graphics.DrawImage(png, new RectangleF(obj.x, obj.y, obj.width, obj.height));
                            png.Dispose();
                        }
                        else if (obj.type == 2)
                        {
                            Image image = QRCode(obj.Content);
                            Bitmap png = KiRotate(new Bitmap(image), obj.Rotate, Color.Transparent);
                            e.Graphics.DrawImage(png, new RectangleF(obj.x, obj.y, obj.width, obj.height));
                            png.Dispose();

                        }
                        else if (obj.type == 3)
                        {
                            Image image = Barcode(obj.Content,obj.typecode);
                            Bitmap png = KiRotate(new Bitmap(image), obj.Rotate, Color.Transparent);
                            e.Graphics.DrawImage(png, new RectangleF(obj.x, obj.y, obj.width, obj.height));
                            png.Dispose();
                        }
                    }
                    // Clearing and ending here means the next PrintCard starts with empty lists
                    // unless new items are added.
                    objback.Clear();
                    e.HasMorePages = false;
                }

            }
            catch (Exception ex)
            {
                // Any exception from an item shows its message and ends this page. Items after the
                // failing one are not drawn, and the list being drawn is not cleared because the
                // Clear call is skipped.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 绘制二维码函数
        /// </summary>
        /// <param name="QRText">二维码内容</param>
        private Bitmap QRCode(string QRText)
        {
            // ECI is disabled while the content is encoded as UTF-8; the fixed 500 pixel size is
            // later scaled to the item's millimetre rectangle.
            ZXing.Common.EncodingOptions options = new QrCodeEncodingOptions
            {
                DisableECI = true,
                CharacterSet = "UTF-8",
                Width = 500,
                Height = 500,
            };
            var writer = new BarcodeWriter();
            writer.Format = BarcodeFormat.QR_CODE;
            writer.Options = options;
            return writer.Write(QRText);
        }
        //条码
        private Bitmap Barcode(string bar,int type) {
            // The int from the caller is cast straight to BarcodeFormat, so any ZXing format value
            // can be requested; exceptions from Write reach PrintPage's catch.
            ZXing.Common.EncodingOptions options = new ZXing.Common.EncodingOptions
            {
                Width = 500,
                Height = 500
            };
            var writer = new BarcodeWriter();
            writer.Format = (BarcodeFormat)type;
            writer.Options = options;
            return writer.Write(bar);
        }
        #region 旋转扩展
        /// <summary>
        /// Rotates a bitmap by angle degrees into a new bitmap just large enough for the rotated
        /// bounds, filling uncovered corners with bkColor. The caller owns and disposes the
        /// returned bitmap; the input bmp is left untouched.
        /// </summary>
        public Bitmap KiRotate(System.Drawing.Bitmap bmp, float angle, System.Drawing.Color bkColor)
        {
            // A one-pixel border of background colour is added around the image, so the rotated
            // edges blend into the background rather than into cut-off pixels.
            int w = bmp.Width + 2;
            int h = bmp.Height + 2;
            PixelFormat pf;
            // A transparent background needs an alpha channel, so 32bpp ARGB is forced; any other
            // colour keeps the source pixel format.
            if (bkColor == Color.Transparent)
            {
                pf = PixelFormat.Format32bppArgb;
            }
            else
            {
                pf = bmp.PixelFormat;
            }
            Bitmap tmp = new Bitmap(w, h, pf);
            Graphics g = Graphics.FromImage(tmp);
            g.Clear(bkColor);
            g.DrawImageUnscaled(bmp, 1, 1);
            g.Dispose();
            GraphicsPath gp = new GraphicsPath();

            gp.AddRectangle(new RectangleF(0f, 0f, w, h));
            Matrix mtrx = new Matrix();

            mtrx.Rotate(angle);
            // Bounds of the padded rectangle after rotation about the origin. Example: 100x50
            // becomes 102x52, and at 90 degrees the bounds are X=-52, Y=0, W=52, H=102.
            RectangleF rct = gp.GetBounds(mtrx);

            // Width and height are truncated to whole pixels, so a fractional bound at angles such
            // as 45 degrees loses up to one pixel.
            Bitmap dstImage = new Bitmap((int)rct.Width, (int)rct.Height, pf);
            g = System.Drawing.Graphics.FromImage(dstImage);
            g.Clear(bkColor);
            // The transforms are prepended, so points are rotated first and then shifted by (-X,
            // -Y). In the 90 degree example this moves x from -52..0 to 0..52, bringing the whole
            // image into the 52x102 bitmap.
            g.TranslateTransform(-rct.X, -rct.Y);
            g.RotateTransform(angle);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
            g.DrawImageUnscaled(tmp, 0, 0);
            g.Dispose();
            tmp.Dispose();

            return dstImage;

        }

        #endregion
        //Base64转流
        private Image BytesToBitmap(string st)
        {
            // Decodes base64 into bytes and loads an image from them. A malformed base64 string
            // raises FormatException, which passes straight through to PrintPage.
            System.IO.MemoryStream memoryStream = null;
            try
            {
                byte[] array = Convert.FromBase64String(st);
                memoryStream = new System.IO.MemoryStream(array);
                // The loaded image is copied into a new Bitmap because GDI+ images created from a
                // stream keep depending on that stream; the copy stays usable after the stream is
                // closed.
                Image image = new Bitmap(Image.FromStream(memoryStream));
                memoryStream.Close();
                memoryStream.Dispose();
                return image;
            }
            catch (ArgumentNullException ex)
            {
                throw ex;
            }
            catch (ArgumentException ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on both success and failure; closing an already closed MemoryStream has no
                // effect.
                if (memoryStream != null)
                    memoryStream.Close();
            }
        }
        /// <summary>
        /// 获取接口方法实现
        /// </summary>
        /// <param name="riid">接口ID</param>
        /// <param name="pdwSupportedOptions">支持方法</param>
        /// <param name="pdwEnabledOptions">方法设置/返回</param>
        /// <returns>S_OK/...</returns>
        public int GetInterfaceSafetyOptions(ref System.Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
        {
            // Every branch of the switch overwrites this initial value, so E_FAIL is never
            // actually returned.
            int retVal = E_FAIL;
            // Normalises the GUID to the braced upper-case text used by the constants.
            string iid = riid.ToString("B").ToUpper();
            // The supported set is always both bits, whatever interface is asked about. The
            // enabled set depends on the interface and on the two flags.
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            switch (iid)
            {
                //(实现IObjectSafety)
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    retVal = S_OK;
                    pdwEnabledOptions = 0;
                    if (_fSafeForScripting == true)
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER;
                    break;
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    retVal = S_OK;
                    pdwEnabledOptions = 0;
                    if (_fSafeForInitializing == true)
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_DATA;
                    break;
                default:
                    // Interfaces other than the five listed are reported as not supported, and
                    // pdwEnabledOptions is left as the caller passed it.
                    retVal = E_NOINTERFACE;
                    break;
            }

            return retVal;
        }
        /// <summary>
        /// 设置接口方法
        /// </summary>
        /// <param name="riid">接口ID</param>
        /// <param name="dwOptionSetMask">选项掩码</param>
        /// <param name="dwEnabledOptions">设置</param>
        /// <returns>S_OK/...</returns>
        public int SetInterfaceSafetyOptions(ref System.Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            // Stores nothing; it only answers whether the requested options match what this object
            // reports.
            int retVal = E_FAIL;
            string iid = riid.ToString("B").ToUpper();

            switch (iid)
            {
                //(实现IObjectSafety)
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    // Only the masked request must equal exactly the single scripting bit. For
                    // example, mask 1 with enabled 1 gives S_OK, but mask 3 with enabled 3 gives
                    // 3, which is not 1, so E_FAIL is returned.
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_CALLER)
                      && (_fSafeForScripting == true))
                        retVal = S_OK;
                    break;
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_DATA)
                        && (_fSafeForInitializing == true))
                        retVal = S_OK;
                    break;
                default:
                    retVal = E_NOINTERFACE;
                    break;
            }

            return retVal;
        }
    }
    /// <summary>
    /// One queued drawing item. Fields not used by its type keep their defaults.
    /// </summary>
    class objClass 
    {
        //样式
        public string Content = "";
        /// <summary>
        /// 0 is text, 1 a base64 image, 2 a QR code and 3 a barcode; PrintPage ignores any other
        /// value.
        /// </summary>
        public int type = 0;
        /// <summary>
        /// Read only for type 3 items; Add*Barcode always overwrites it.
        /// </summary>
        public int typecode = (int)BarcodeFormat.CODE_128;//条码适用
        //坐标
        public int x = 0;
        public int y = 0;
        public int width = 0;
        public int height = 0;
        public string fontname = "微软雅黑";
        public bool fontBold=false;
        public int fontsize = 8;
        public string fontcolor = "#FFFFFF";
        public int Rotate = 0;
    }
    /// <summary>
    /// Draws text rotated about its own centre while keeping the rotated text's bounding box
    /// aligned inside a layout rectangle. Graphics must be set before any DrawString call.
    /// </summary>
    class RotateText
    {
        private Graphics _graphics;

        /// <summary>
        /// 构造函数
        /// </summary>
        public RotateText()
        {

        }

        /// <summary>
        /// 要绘制的graphics
        /// </summary>
        public Graphics Graphics
        {
            get { return _graphics; }
            set { _graphics = value; }
        }

        /// <summary>
        /// 绘制旋转文本
        /// </summary>
        /// <param name="s">文本</param>
        /// <param name="font">字体</param>
        /// <param name="brush">刷子</param>
        /// <param name="layoutRectangle">文本显示区域</param>
        /// <param name="format">文本形式</param>
        /// <param name="angle">文本伸展角度</param>
        public void DrawString(string s, Font font, Brush brush, RectangleF layoutRectangle, StringFormat format, float angle)
        {
            // Measures the unrotated text, computes the size of its rotated bounding box, and
            // picks that box's centre from the rectangle and alignment. The text is then drawn
            // centred on that point and rotated about it. Example: text measuring 20x5 at 90
            // degrees gives a 5x20 box; with Near alignment and a rectangle at (10,10) the centre
            // is (12.5,20), so the text covers x 10..15 and y 10..30.
            SizeF layoutSize = _graphics.MeasureString(s, font);
            SizeF convertedSize = ConvertSize(layoutSize, angle);
            PointF point = GetRotatePoint(convertedSize, layoutRectangle, format);

            // Copies the format so the caller's alignment settings are not changed by forcing
            // centre alignment for the draw call.
            StringFormat tformat = new StringFormat(format);
            tformat.Alignment = StringAlignment.Center;
            tformat.LineAlignment = StringAlignment.Center;
            DrawString(s, font, brush,  point, tformat, angle);
                         

        }

        /// <summary>
        /// 绘制旋转文本
        /// </summary>
        /// <param name="s">文本</param>
        /// <param name="font">字体</param>
        /// <param name="brush">刷子</param>
        /// <param name="point">中心点</param>
        /// <param name="format">文本形式</param>
        /// <param name="angle">文本伸展角度</param>
        public void DrawString(string s, Font font, Brush brush,PointF point, StringFormat format, float angle)
        {
            // Rotates the current transform about point, draws, then restores the saved transform,
            // so later drawing on the same Graphics is not rotated. Point is the centre of the
            // text because the format passed in is centred both ways.
            Matrix mtxSave = _graphics.Transform;
            Matrix mtxRotate = _graphics.Transform;
            mtxRotate.RotateAt(angle, point);
            _graphics.Transform = mtxRotate;
            _graphics.DrawString(s, font, brush, point, format);
            _graphics.Transform = mtxSave;
        }

        /// <summary>
        /// 计算文字区域反转后整个区域
        /// </summary>
        /// <param name="size">实际文字大小</param>
        /// <param name="angle">文字伸展角度</param>
        /// <returns>反转后区域</returns>
        private SizeF ConvertSize(SizeF size, float angle)
        {
            // Rotates the four corners of a box centred on the origin and returns the width and
            // height of their extent. Example: 20x5 at 90 degrees gives 5x20; at 45 degrees both
            // sides are (20+5)/√2, about 17.68.
            Matrix matrix = new Matrix();
            matrix.Rotate(angle);

            PointF[] pts = new PointF[4];
            pts[0].X = -size.Width / 2;
            pts[0].Y = -size.Height / 2;
            pts[1].X = -size.Width / 2;
            pts[1].Y = size.Height / 2;
            pts[2].X = size.Width / 2;
            pts[2].Y = size.Height / 2;
            pts[3].X = size.Width / 2;
            pts[3].Y = -size.Height / 2;

            matrix.TransformPoints(pts);
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minY = float.MaxValue;
            float maxY = float.MinValue;
            foreach (PointF p in pts)
            {
                if (p.X < minX) minX = p.X;
                if (p.X > maxX) maxX = p.X;
                if (p.Y < minY) minY = p.Y;
                if (p.Y > maxY) maxY = p.Y;
            }
            return new SizeF(maxX - minX, maxY - minY);
        }

        /// <summary>
        /// 获取反转区域中点坐标
        /// </summary>
        /// <param name="size">反转文字区域大小</param>
        /// <param name="layoutRectangle">对旋转文本显示区域</param>
        /// <param name="format">文字显示格式</param>
        /// <returns></returns>
        private PointF GetRotatePoint(SizeF size, RectangleF layoutRectangle, StringFormat format)
        {
            // Near places the box's centre half its size inside the left or top edge, Center uses
            // the middle of the rectangle, and Far places it half its size inside the right or
            // bottom edge.
            PointF point = new PointF();
            switch (format.Alignment)
            {
                case StringAlignment.Near:
                    point.X = layoutRectangle.Left + size.Width / 2;
                    break;
                case StringAlignment.Center:
                    point.X = (layoutRectangle.Left + layoutRectangle.Right) / 2;
                    break;
                case StringAlignment.Far:
                    point.X = layoutRectangle.Right - size.Width / 2;
                    break;
                default:
                    break;
            }
            switch (format.LineAlignment)
            {
                case StringAlignment.Near:
                    point.Y = layoutRectangle.Top + size.Height / 2;
                    break;
                case StringAlignment.Center:
                    point.Y = (layoutRectangle.Top + layoutRectangle.Bottom) / 2;
                    break;
                case StringAlignment.Far:
                    point.Y = layoutRectangle.Bottom - size.Height / 2;
                    break;
                default:
                    break;
            }
            return point;
        }
    }

    /// <summary>
    /// COM declaration of IObjectSafety, identified by its interface ID and derived directly from
    /// IUnknown, so the method order here must match the native vtable.
    /// </summary>
    [ComImport, Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectSafety
    {
        /// <summary>
        /// PreserveSig returns the HRESULT int directly to COM instead of turning failure codes
        /// into exceptions.
        /// </summary>
        [PreserveSig]
        int GetInterfaceSafetyOptions(
                            ref System.Guid riid,
                           [MarshalAs(UnmanagedType.U4)]
                    ref int pdwSupportedOptions,
                          [MarshalAs(UnmanagedType.U4)]
                    ref int pdwEnabledOptions);
        [PreserveSig]
        int SetInterfaceSafetyOptions(
                            ref System.Guid riid,
                            [MarshalAs(UnmanagedType.U4)]
            int dwOptionSetMask,
                            [MarshalAs(UnmanagedType.U4)]
            int dwEnabledOptions);
    }
}
