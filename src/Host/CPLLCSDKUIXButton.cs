/*
 * A page button's text: text becomes its HTML id, uiText its label.
 */
namespace SOLNOTEC.SDK.Host
{
	public class CPLLCSDKUIXButton
	{
		public string text;
		public string uiText;
		public bool noAttributes;
	}
}
