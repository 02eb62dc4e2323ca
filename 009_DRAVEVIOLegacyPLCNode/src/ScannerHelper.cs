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
        /// when the text does not start with one.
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
                // Sign and width information is dropped; callers only get the raw unsigned value.
                scanner.GetInteger(tk, out uValue, out bBit32, out op, out bParenthesized);
                return uValue;
            }
            return 0;
        }
    }
}
