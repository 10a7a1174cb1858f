using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests.CampPact
{
    // Notices, guide, community and the notice image (N1–N4) through the web-view stand-in: no network to the example hosts.
    [Collection("Engine")]
    public class NoticeTests : PactSession
    {
        [Fact]
        public void N1_Notices_LoadAndCloseFromThePage()
        {
            ToCamp("n1-device-0001");
            // The view is loaded and then shown with the same URL, both printed by the one press.
            string p = Printed("press notice_btn");
            Assert.Contains("UniWebView: Load http://notice.ire.studio.example/Notice/NotiList/EN", p);
            Assert.Contains("UniWebView: Show http://notice.ire.studio.example/Notice/NotiList/EN", p);
            Assert.Contains("title: Notice", Do("show"));
            // A close message hides the view, puts the title back to Camp and destroys the
            // UniWebView object, which is why FindObjectOfType returns null.
            p = Printed("call UniWebView Receive uniwebview://close");
            Assert.Contains("UniWebView: Hide", p);
            Assert.Contains("title: Camp", Do("show"));
            Assert.Null(UnityEngine.Object.FindObjectOfType<UniWebView>());
        }

        [Fact]
        public void N1_OtherPageMessages_KeepTheNotices()
        {
            ToCamp("n2-device-0001");
            // An open?id= message is not a close, so the Notice title stays.
            Do("press notice_btn", "call UniWebView Receive uniwebview://open?id=3");
            Assert.Contains("title: Notice", Do("show"));
        }

        [Fact]
        public void N2_Guide_BackButtonCloses()
        {
            ToCamp("n3-device-0001");
            Assert.Contains("UniWebView: Load http://notice.ire.studio.example/Guide/GuideList/EN", Printed("press guide_btn"));
            Assert.Contains("title: Guide", Do("show"));
            // Back hides the guide just as a close message does.
            Assert.Contains("UniWebView: Hide", Printed("call UniWebView Back"));
            Assert.Contains("title: Camp", Do("show"));
        }

        [Fact]
        public void N3_CommunitySite_TappedInTheCamp()
        {
            ToCamp("n5-device-0001");
            // A tap at screen point 640,360 in the camp opens the community site without opening a
            // camp section, which leaves CurSection null.
            Assert.Contains("OpenURL: http://www.studio.example", Printed("tap 640 360"));
            Assert.Null(CampMgr.Instance.CurSection);
            Assert.Contains("title: Camp", Do("show"));
        }

        [Fact]
        public void N4_NoticeImage_KeepsItsAspectRatio()
        {
            // Port 0 lets the OS choose a free loopback port; it is read back from LocalEndpoint
            // to build the banner URL.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            // These bytes are served as the image body; the size asserted at the end depends on
            // what the banner reads from them.
            byte[] png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 40, 0, 0, 0, 10, 8, 6, 0, 0, 0 };
            new Thread(() =>
            {
                // An exception on the background thread, such as AcceptTcpClient failing after the
                // listener stops, is swallowed so it cannot fault the test run.
                try
                {
                    using (TcpClient c = l.AcceptTcpClient())
                    using (NetworkStream s = c.GetStream())
                    {
                        var r = new StreamReader(s);
                        // This reads and drops the request headers; ReadLine returns an empty line
                        // at the blank line that ends them, or null at end of stream.
                        while (!string.IsNullOrEmpty(r.ReadLine())) { }
                        // Content-Length is the byte count of the body, and Connection: close lets
                        // the client stop reading once the using blocks dispose the stream.
                        byte[] head = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: image/png\r\nContent-Length: " + png.Length + "\r\nConnection: close\r\n\r\n");
                        s.Write(head, 0, head.Length);
                        s.Write(png, 0, png.Length);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            ToCamp("n4-device-0001");
            Do("press notice_btn");
            // The URL is set only after the notices open, so the banner fetches from the local
            // listener.
            var banner = (dfWebSprite)dfControl.FindVisible("banner");
            banner.URL = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/notice/banner.png";
            // The wait gives the download time to finish before the listener stops.
            Do("wait 1");
            l.Stop();
            // 600 by 150 keeps a width-to-height ratio of 4 to 1.
            Assert.Equal(new Vector2(600, 150), banner.Size);
        }
    }
}
