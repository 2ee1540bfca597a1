/*
 * Holds whether a host is up, false by default, and a last-modified timestamp.
 */
using System;

namespace Jalvorix.MotionLibrary.Models
{
    class HostStatus
    {

        public bool Up = false;
        public DateTime LastModified;

    }
}
