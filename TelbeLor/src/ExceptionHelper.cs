/*
 * Defines two exception types, InitException and UninitException, each built through the base
 * parameterless constructor.
 */
using System;

namespace TelbeLor
{
    public class InitException : Exception
    {
        public InitException()
            : base()
        { }
    }
    public class UninitException : Exception
    {
        public UninitException()
            : base()
        { }
    }
}
