// Stand-in for the SOLNOTEC licence server, which cannot be reached from here: it refuses every key.
namespace Licensing
{
	public static class LicenseServer
	{
		public static bool isLicensed(string licenseKey)
		{
			return false;
		}
	}
}
