/*
 * Prints a profile onto a bitmap by calling the print document's protected begin, page and end
 * steps through a subclass, and counts the pages that result. One test checks that controls of
 * every kind, in two shift states with band, directional, mouse and plain assignments, fit on one
 * page. The other checks that a hundred buttons run past two pages, and that a second print of the
 * same document gives the same count.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Text;
using System.Xml;
using SaiNode;
using SaiNode.Schema.SD;
using WelraVex;
using Xunit;

/// <summary>
/// The printed profile, its pages drawn on a bitmap the way a print controller has them drawn
/// (no printer is needed: Mono refuses to print, even to a preview, without one).
/// </summary>
public class PrintTests
{
    private const string Controls =
        "<Controller><ControlList>" +
        "<ControlAxis Index='0' Hid='1' Name='Throttle'/><ControlAxis Index='1' Hid='2' Name='Rudder'/>" +
        "<ControlAxis Index='2' Hid='3' Name='Stick X'/><ControlHat Index='3' Hid='4' Name='Hat' Way8='false'/>" +
        "<ControlButton Index='4' Hid='5' Name='Fire'/><ControlButton Index='5' Hid='6' Name='Shift'/>" +
        "</ControlList></Controller>";

    private const string States =
        "<Profile Name='Mine'><Commands><Command Id='a' Name='Boost'/><Command Id='b' Name='Brake'/></Commands>" +
        "<ShiftState Name='Normal' Command='a'>" +
        "<ControlAxis Index='0' RoleType='View'><Bands><Band Value='50' Command='a'/><Band Value='100' Command='b'/></Bands></ControlAxis>" +
        "<ControlAxis Index='1' RoleType='Directional'><Directional Sensitivity='5' Up='a' Down='b'/></ControlAxis>" +
        "<ControlAxis Index='2' RoleType='MouseX'><MouseX Sensitivity='15'/></ControlAxis>" +
        "<ControlHat Index='3' RoleType='View'><Bands><Band Value='1' Command='a'/><Band Value='2' Command='b'/><Band Value='5' Command='b'/></Bands></ControlHat>" +
        "<ControlButton Index='4' Command='a'/></ShiftState>" +
        "<ShiftState Name='Shifted' Fallback='Normal' ShiftButton='6'><ControlButton Index='4' Command='b'/></ShiftState>" +
        "</Profile>";

    /// <summary>
    /// Parses the XML and casts whatever node Base.Read builds from its root element, so that root
    /// must be of type T.
    /// </summary>
    private static T Read<T>(string xml) where T : Base
    {
        XmlDocument document = new XmlDocument();
        document.LoadXml(xml);
        return (T)Base.Read(document.DocumentElement);
    }

    private sealed class Printed : ProfilePrintDocument
    {
        public Printed(Controller controller, Profile profile) : base("Stick", controller, profile) { }

        public int Pages()
        {
            int pages = 0;
            // Calls begin, each page, then end, in the order a print controller uses.
            this.OnBeginPrint(new PrintEventArgs());
            using (Bitmap page = new Bitmap(850, 1100))
            using (Graphics g = Graphics.FromImage(page))
            {
                PrintPageEventArgs e;
                do
                {
                    // A new PrintPageEventArgs is made for each page, and HasMorePages is read
                    // from it. The page is 850 by 1100 with a margin of 100 on every side: 100 +
                    // 650 = 750 leaves 100 at the right, and 100 + 900 = 1000 leaves 100 at the
                    // bottom. The page settings are null.
                    e = new PrintPageEventArgs(g, new Rectangle(100, 100, 650, 900), new Rectangle(0, 0, 850, 1100), null);
                    this.OnPrintPage(e);
                    pages++;
                } while (e.HasMorePages);
            }
            this.OnEndPrint(new PrintEventArgs());
            return pages;
        }
    }

    [Fact]
    public void EveryKindOfControlInTwoShiftStatesFitsOnePage()
    {
        using (Printed document = new Printed(Read<Controller>(Controls), Read<Profile>(States)))
            Assert.Equal(1, document.Pages());
    }

    [Fact]
    public void MoreControlsThanAPageHoldsGoOnMorePagesEachTimeItPrints()
    {
        StringBuilder controls = new StringBuilder("<Controller><ControlList>");
        for (int i = 0; i < 100; i++)
            controls.Append("<ControlButton Index='" + i + "' Hid='" + (i + 1) + "' Name='Button " + i + "'/>");
        controls.Append("</ControlList></Controller>");

        using (Printed document = new Printed(Read<Controller>(controls.ToString()), Read<Profile>(States)))
        {
            int pages = document.Pages();
            // Pages is called twice on one document, and the second print must give the same count
            // as the first.
            Assert.True(pages > 2, pages + " pages");
            Assert.Equal(pages, document.Pages());
        }
    }
}
