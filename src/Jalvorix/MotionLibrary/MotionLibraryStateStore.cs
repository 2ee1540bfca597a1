/*
 * Holds the motion library state, created as a new MotionLibraryState in the constructor; Save
 * does no work.
 */
namespace Jalvorix.MotionLibrary
{
    [StoreInjectable(true)]
    internal class MotionLibraryStateStore : Store<MotionLibraryState>
    {

        public MotionLibraryStateStore()
        {
            Data = new MotionLibraryState();
        }

        public override void Save()
        {

        }
    }
}
