/*
 * Asynchronous initialization contract: Init returns a Task callers can await.
 */
using System.Threading.Tasks;

namespace Studio.Scripts.MotionLibrary.Functions
{
    public interface IInit
    {
        Task Init();
    }
}
