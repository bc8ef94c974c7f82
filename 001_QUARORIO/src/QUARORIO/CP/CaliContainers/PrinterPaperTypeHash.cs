/*
 * Joins a printer type and a paper type into one value key. Equality and hash both depend on the
 * two Guids, so the key can be used in dictionaries and sets.
 */
using System;

namespace QUARORIO.CP.CaliContainers
{
    /// <summary>
    /// A printer type and a paper type as one key, equal by value.
    /// </summary>
    public struct PrinterPaperTypeHash : IEquatable<PrinterPaperTypeHash>
    {
        private readonly Guid _printerType;
        private readonly Guid _paperType;

        public PrinterPaperTypeHash(Guid printerType, Guid paperType)
        {
            _printerType = printerType;
            _paperType = paperType;
        }

        public bool Equals(PrinterPaperTypeHash other)
        {
            return _printerType == other._printerType && _paperType == other._paperType;
        }

        public override bool Equals(object obj)
        {
            return obj is PrinterPaperTypeHash && Equals((PrinterPaperTypeHash)obj);
        }

        public override int GetHashCode()
        {
            // Multiplying the printer hash by 31 before the XOR makes a swapped pair like (A,B)
            // and (B,A) usually hash differently.
            return _printerType.GetHashCode() * 31 ^ _paperType.GetHashCode();
        }
    }
}
