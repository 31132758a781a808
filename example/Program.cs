// The start: one short program that does the control processor's part for the module, on the
// stand-in host in stubs/Crestron. Arguments: URL and TOKEN. Input lines: an input name and a level.
using System;
using Crestron.Logos.SplusObjects;
using UserModule_AVIGILON_RULE_V1_00;

namespace Example
{
    public static class Program
    {
        private static readonly string[] InputNames = { "ACTIVATE", "DEACTIVATE", "DEBUG" };

        /// <summary>Creates and starts the module as the processor does; URL and TOKEN are the
        /// parameters at indices 10 and 11.</summary>
        public static UserModuleClass_AVIGILON_RULE_V1_00 Start(string url, string token)
        {
            UserModuleClass_AVIGILON_RULE_V1_00 module = new UserModuleClass_AVIGILON_RULE_V1_00("AVIGILON_RULE", "1", CrestronStringEncoding.eEncodingASCII);
            module.LogosSplusInitialize();
            module.m_ParameterList[10].Value = url;
            module.m_ParameterList[11].Value = token;
            module.LogosSimplSharpInitialize();
            module.FunctionMain(null);
            return module;
        }

        public static void Main(string[] args)
        {
            UserModuleClass_AVIGILON_RULE_V1_00 module = Start(args[0], args[1]);
            Watch("ACTIVATEDPULSE", module.m_DigitalOutputList[0]);
            Watch("DEACTIVATEDPULSE", module.m_DigitalOutputList[1]);
            Watch("HTTPSRETURNCODE#", module.m_AnalogOutputList[0]);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                int input = words.Length == 2 ? Array.IndexOf(InputNames, words[0].ToUpperInvariant()) : -1;
                if (input < 0)
                {
                    Console.WriteLine("Type an input and a level: ACTIVATE, DEACTIVATE or DEBUG, then 1 or 0");
                    continue;
                }
                module.m_DigitalInputList[(uint)input].Value = (ushort)(words[1] == "0" ? 0 : 1);
            }
        }

        private static void Watch(string name, SplusOutput output)
        {
            output.ValueChanged += value => Console.WriteLine("{0} = {1}", name, value);
        }
    }
}
