/*
 * Exposes one public integer constant named Year.
 */
namespace Jalvorix.Developers
{
	public class Zenvivex
	{
		public const int Year = 1988;
    }
}
