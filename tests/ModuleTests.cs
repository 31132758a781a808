/*
 * Drives the AVIGILON rule module, started as the example program starts it, while the licence
 * server refuses. The writes to the two pulse outputs and the return-code output are queued in
 * order. xUnit makes a new instance, and so a new module, for each test, so every input starts low
 * and each rising edge counts.
 */
using System.Collections.Concurrent;
using UserModule_AVIGILON_RULE_V1_00;
using Xunit;

namespace Tests
{
    public class ModuleTests : RefusedLicenceTest
    {
        private readonly UserModuleClass_AVIGILON_RULE_V1_00 module;
        private readonly ConcurrentQueue<ushort> activated = new ConcurrentQueue<ushort>();
        private readonly ConcurrentQueue<ushort> deactivated = new ConcurrentQueue<ushort>();
        private readonly ConcurrentQueue<ushort> codes = new ConcurrentQueue<ushort>();

        public ModuleTests()
        {
            module = Example.Program.Start("https://localhost/rule", "TOKEN");
            module.m_DigitalOutputList[0].ValueChanged += activated.Enqueue;
            module.m_DigitalOutputList[1].ValueChanged += deactivated.Enqueue;
            module.m_AnalogOutputList[0].ValueChanged += codes.Enqueue;
        }

        [Fact]
        public void ActivateAndDeactivateAreRefusedByTheLicenceService()
        {
            module.m_DigitalInputList[0].Value = 1;
            module.m_DigitalInputList[1].Value = 1;

            // Each of the two rising edges writes a code of 0 and pulses nothing, because the
            // licence is refused; the queue keeps the writes in order.
            Assert.Equal(new ushort[] { 0, 0 }, codes);
            Assert.Empty(activated);
            Assert.Empty(deactivated);
            Assert.Contains(LicenceServer.Program.Refusal, Output.ToString());
            Assert.Contains("Cannot execute rule - licence is invalid", Output.ToString());
        }

        [Fact]
        public void StatusReportPulsesTheOutputOfTheLastActionOn200Only()
        {
            module.m_DigitalInputList[0].Value = 1;
            // Calls the status callback directly with an HTTP code, as a finished request would.
            // With 200 it pulses the output of the most recent action, so the activated queue
            // receives a 1 here.
            module.ONREQUESTSTATUSUPDATE(200);
            Assert.Contains((ushort)1, activated);
            Assert.DoesNotContain((ushort)1, deactivated);

            module.m_DigitalInputList[1].Value = 1;
            module.ONREQUESTSTATUSUPDATE(200);
            Assert.Contains((ushort)1, deactivated);

            // The queues are emptied so that the 404 check sees only new writes; a late 0 from an
            // earlier pulse does not matter, because only 1s are looked for.
            activated.Clear();
            deactivated.Clear();
            module.ONREQUESTSTATUSUPDATE(404);
            // The code is written to the analog output whatever its value, while the pulse comes
            // only with 200.
            Assert.Equal(404, module.m_AnalogOutputList[0].Value);
            Assert.DoesNotContain((ushort)1, activated);
            Assert.DoesNotContain((ushort)1, deactivated);
        }
    }
}
