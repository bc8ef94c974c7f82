namespace QUARORIO.CPTypes.Image
{
    /// <summary>
    /// How the print order of an image's channels is worked out.
    /// </summary>
    public class ChannelOrder
    {
        /// <summary>
        /// The methods of working out the channel print order.
        /// </summary>
        public enum Method
        {
            BeepBeep_v15_x_and_higher,
            QUARORIOGracolData__Usage,
            QUARORIOGracolData__Generic_Data,
        }

        /// <summary>
        /// Whether the OpenColor server keeps the colour order it is given: it does for an order
        /// read from the image, not for the generic one.
        /// </summary>
        public static bool GetPreserveColorOrder4Val(Method method)
        {
            return method != Method.QUARORIOGracolData__Generic_Data;
        }
    }
}
