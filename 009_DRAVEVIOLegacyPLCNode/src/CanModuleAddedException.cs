/*
 * Exception type carrying an optional message and no members beyond the base Exception.
 */
using System;

namespace DRAVEVIO.LegacyPLCNode
{
    internal class CanModuleAddedException : Exception
    {
        internal CanModuleAddedException(){}
        internal CanModuleAddedException(string stMessage) : base(stMessage){}
    }
}
