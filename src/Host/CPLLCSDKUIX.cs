/*
 * Builds the driver's page as text: uiHeader opens html and body, pages and groups go between, and
 * uiFooter closes body and html.
 */
namespace SOLNOTEC.SDK.Host
{
	// Pieces of the driver's HTML page; each line is indented by pos spaces.
	public static class CPLLCSDKUIX
	{
		public static string line(int pos, string text)
		{
			// line(3, "<body>") gives three spaces, "<body>" and a newline.
			return new string(' ', pos) + text + "\n";
		}

		public static string uiHeader(bool hasHome, bool hasRoom, bool hasControls = false)
		{
			// hasControls adds the controls class to body; each of Home and Room is a header
			// button only when its flag is set.
			return
			line(pos: 0, text: "<html>") +
			line(pos: 3, text: (hasControls) ? "<body class=\"controls\">" : "<body>") +
			line(pos: 6, text: "<header>") +
			((hasHome) ? line(pos: 9, text: "<button id=\"Home\">Home</button>") : string.Empty) +
			((hasRoom) ? line(pos: 9, text: "<button id=\"Room\">Room</button>") : string.Empty) +
			line(pos: 6, text: "</header>");
		}

		public static string uiPageBegin(string pageID, bool visible)
		{
			// visible false adds hidden: pageID "p1" gives <div class="page" id="p1" hidden>.
			return line(pos: 6, text: $"<div class=\"page\" id=\"{pageID}\"{((visible) ? string.Empty : " hidden")}>");
		}

		public static string uiPageEnd()
		{
			return line(pos: 6, text: "</div>");
		}

		public static string uiControlGroupBegin(int pos)
		{
			return line(pos: pos, text: "<div class=\"controls\">");
		}

		public static string uiControlGroupEnd(int pos)
		{
			return line(pos: pos, text: "</div>");
		}

		public static string uiButtonGroupBegin(int pos)
		{
			return line(pos: pos, text: "<div class=\"buttons\">");
		}

		public static string uiButtonGroupEnd(int pos)
		{
			return line(pos: pos, text: "</div>");
		}

		public static string uiFooter()
		{
			return line(pos: 3, text: "</body>") + line(pos: 0, text: "</html>");
		}
	}
}
