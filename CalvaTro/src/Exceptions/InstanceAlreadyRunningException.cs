/*
 * Declares an exception type that has only a parameterless constructor beyond Exception.
 */
using System;

namespace CalvaTro.Exceptions
{
    public class InstanceAlreadyRunningException: Exception
    {
        public InstanceAlreadyRunningException()
        {
        }
    }
}
