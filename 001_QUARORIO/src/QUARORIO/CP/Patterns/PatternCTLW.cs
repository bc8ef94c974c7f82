/*
 * Pattern builder that differs from PatternBase only in letting the last element of a set be
 * written as a colon section.
 */
using System.Collections.Generic;

namespace QUARORIO.CP.Patterns
{
    public class PatternCTLW : PatternBase
    {
        public PatternCTLW()
        {
        }


        #region Special strings for derived classes

        /// <summary>
        /// Accepts only the last element (pos + 1 == count) and only while examples is empty, as
        /// with the temporary lists FinishPattern uses when the caller has none. In fixed mode all
        /// alternatives must share the first one's length, and an empty first alternative is
        /// rejected.
        /// </summary>
        protected override bool CheckSpecialString(List<string> parts, bool fixe,
            int count, int pos, List<string> examples, List<int> examplesIndex)
        {
            if (examples.Count > 0)
            {
                return false;
            }

            if (count <= 0)
            {
                return false;
            }

            int n = parts.Count;
            if (n <= 0)
            {
                return false;
            }

            int len = parts[0].Length;

            if (len <= 0)
            {
                return false;
            }

            if (n > 1)
            {
                int i;
                for (i = 1; i < n; i++)
                {
                    if (parts[i].Length != len)
                    {
                        break;
                    }
                }

                if (fixe && i < n)
                {
                    return false;
                }
            }

            if (pos + 1 == count)
            {
                return true;
            }

            return false;
        }
        #endregion
    }


}
