/*
 * Orders strings so that numbers inside them compare by value. Compare splits both strings into
 * alternating runs of digits and non-digits and compares the runs pair by pair. A pair is compared
 * numerically when both are digit runs and as text otherwise, and the first unequal pair decides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text;

namespace LorroRio
{
    public class NaturalComparator : IComparer<string>
    {
        private enum ChunkType { Alphanumeric, Numeric };

        /// <summary>
        /// True when ch belongs to the same kind of run as otherCh, the run's first character: both
        /// digits or both non-digits. InChunk('5', 'A') is false, so "A5" splits into "A" and "5".
        /// </summary>
        private bool InChunk(char ch, char otherCh)
        {
            ChunkType type = ChunkType.Alphanumeric;

            if (Char.IsDigit(otherCh))
                type = ChunkType.Numeric;

            if ((type == ChunkType.Alphanumeric && Char.IsDigit(ch))
                || (type == ChunkType.Numeric && !Char.IsDigit(ch)))
                return false;
            return true;
        }

        public int Compare(string x, string y)
        {
            String s1 = x;
            String s2 = y;

            // A null on either side compares equal to anything.
            if (s1 == null || s2 == null)
                return 0;

            // Digit runs are compared as BigInteger, so a run of any length fits.
            int thisMarker = 0; BigInteger thisNumericChunk = 0;
            int thatMarker = 0; BigInteger thatNumericChunk = 0;

            while (thisMarker < s1.Length || thatMarker < s2.Length)
            {
                // A string that runs out while the other still has runs sorts first, so "A" comes
                // before "A1".
                if (thisMarker >= s1.Length)
                    return -1;
                else if (thatMarker >= s2.Length)
                    return 1;

                char thisCh = s1[thisMarker];
                char thatCh = s2[thatMarker];

                StringBuilder thisChunk = new StringBuilder();
                StringBuilder thatChunk = new StringBuilder();

                while (thisMarker < s1.Length
                        && (thisChunk.Length == 0 || InChunk(thisCh, thisChunk[0])))
                {
                    thisChunk.Append(thisCh);
                    thisMarker++;

                    if (thisMarker < s1.Length)
                        thisCh = s1[thisMarker];
                }

                while (thatMarker < s2.Length
                        && (thatChunk.Length == 0 || InChunk(thatCh, thatChunk[0])))
                {
                    thatChunk.Append(thatCh);
                    thatMarker++;

                    if (thatMarker < s2.Length)
                        thatCh = s2[thatMarker];
                }

                int result = 0;

                // Example: "T9" against "T10" ties on "T", then 9 < 10 gives -1. "007" and "7"
                // parse to equal values, so the comparison moves on to the next runs.
                if (Char.IsDigit(thisChunk[0]) && Char.IsDigit(thatChunk[0]))
                {
                    thisNumericChunk = BigInteger.Parse(thisChunk.ToString());
                    thatNumericChunk = BigInteger.Parse(thatChunk.ToString());

                    if (thisNumericChunk < thatNumericChunk)
                        result = -1;

                    if (thisNumericChunk > thatNumericChunk)
                        result = 1;
                }
                else
                    result = thisChunk.ToString().CompareTo(thatChunk.ToString());

                if (result != 0)
                    return result;
            }

            return 0;
        }
    }
}
