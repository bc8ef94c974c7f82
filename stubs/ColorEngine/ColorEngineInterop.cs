// Stand-in for the native colour engine behind IInterop (not available here): it hands out the
// stand-in profile tools.
namespace QUARORIO.CPInterop
{
    /// <summary>
    /// The colour engine the server works with.
    /// </summary>
    public class ColorEngineInterop : IInterop
    {
        private readonly HFTools _hfTools = new HFTools();

        public HFTools HFTools
        {
            get { return _hfTools; }
        }
    }
}
