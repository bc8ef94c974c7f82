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
    }
}
