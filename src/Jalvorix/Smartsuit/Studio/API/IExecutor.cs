/*
 * Interface for running a task, which the REST command handlers receive.
 */
using System;

namespace Jalvorix.Smartsuit.Studio.API
{
    public interface IExecutor
    {
        void Execute(Action task);
    }
}
