namespace QUARORIO.Tools.Attributes
{
    /// <summary>
    /// Named display priorities; QUARORIODisplayAttribute.Priority takes them or plain numbers.
    /// </summary>
    public static class DisplayPriorityType
    {
        public const int A0 = 0;
        public const int A1 = 1;
        public const int A2 = 2;
        public const int A3 = 3;
        public const int A4 = 4;
        public const int A5 = 5;
    }
}
