using System;
using _3S.CoDeSys.Core.LanguageModel;
using System.Diagnostics;
using _3S.CoDeSys.Core;

namespace DRAVEVIO.LegacyPLCNode
{
    static class ScannerHelper
    {        
        /// <summary>
        /// Returns the value of the first integer literal in the text, e.g. 16#10 gives 16, or 0
        /// when the text does not start with one; a negative value in two's complement, e.g. -1
        /// gives 16#FFFFFFFFFFFFFFFF.
        /// </summary>
        static internal UInt64 ReadFromScanner(string stValue)
        {
            TokenType tkType = TokenType.Integer;
            UInt64 uValue = 0;
            IScanner scanner = SystemInstances.LanguageModelMgr.CreateScanner(stValue, false, false, false, false);
            IToken tk;
            Operator op;
            bool bParenthesized;
            bool bBit32 = false;
            if (scanner.Match(tkType, true, out tk) > 0)
            {
                Debug.Assert(tk != null);
                // Width information is dropped; the last flag tells a negative value.
                scanner.GetInteger(tk, out uValue, out bBit32, out op, out bParenthesized);
                return bParenthesized ? (UInt64)(-(Int64)uValue) : uValue;
            }
            return 0;
        }
    }
}
