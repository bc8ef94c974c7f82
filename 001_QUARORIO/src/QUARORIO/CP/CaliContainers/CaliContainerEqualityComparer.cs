using System.Collections.Generic;

namespace QUARORIO.CP.CaliContainers
{
    /// <summary>
    /// Two calibration sets are equal when their stored XML is the same.
    /// </summary>
    public class CaliContainerEqualityComparer : IEqualityComparer<CaliContainer>
    {
        public bool Equals(CaliContainer x, CaliContainer y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }

            return x.GetXml() == y.GetXml();
        }

        public int GetHashCode(CaliContainer obj)
        {
            return obj.GetXml().GetHashCode();
        }
    }
}
