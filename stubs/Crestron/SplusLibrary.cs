// Stand-in for Crestron's SIMPL+ runtime (Crestron.Logos.SplusLibrary): the functions that the
// module calls. Not Crestron's code.
using System.Threading.Tasks;
using Crestron.Logos.SplusObjects;

namespace Crestron.Logos.SplusLibrary
{
    public static class Functions
    {
        public static bool TestForTrue(int value)
        {
            return value != 0;
        }

        public static int BoolToInt(bool value)
        {
            return value ? 1 : 0;
        }

        /// <summary>Drives the output high, then low after time hundredths of a second.</summary>
        public static void Pulse(int time, DigitalOutput output)
        {
            output.Value = 1;
            Task.Delay(time * 10).ContinueWith(done => output.Value = 0);
        }
    }
}
