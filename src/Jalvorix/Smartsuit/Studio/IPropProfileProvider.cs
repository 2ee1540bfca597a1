/*
 * Declares a contract for any type that exposes a PropProfile.
 */
namespace Jalvorix.Smartsuit.Studio
{
   public interface IPropProfileProvider
   {
      PropProfile PropProfile { get; }
   }
}
