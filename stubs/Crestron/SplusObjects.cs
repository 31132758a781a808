// Stand-in for Crestron's SIMPL+ runtime (Crestron.Logos.SplusObjects): the base class and signals
// that the module calls, plus what a host does to a module (set a parameter, set an input high or
// low, see each write to an output). Handlers run on the caller's thread. Not Crestron's code.
using System;
using System.Collections.Generic;
using Crestron.SimplSharp;

namespace Crestron.Logos.SplusObjects
{
    public enum CrestronStringEncoding
    {
        eEncodingASCII
    }

    public class SplusExecutionContext
    {
        public int SourceCodeLine;
    }

    public class SignalEventArgs : EventArgs
    {
    }

    public delegate object InputChangeHandler(object eventInfo);

    public class InputChangeHandlerWrapper
    {
        internal readonly InputChangeHandler Handler;

        public InputChangeHandlerWrapper(InputChangeHandler handler, bool threadSafe)
        {
            Handler = handler;
        }
    }

    public class DigitalInput
    {
        private ushort value;

        public DigitalInput(uint index, SplusObject owner)
        {
            OnDigitalPush = new List<InputChangeHandlerWrapper>();
            OnDigitalRelease = new List<InputChangeHandlerWrapper>();
        }

        public List<InputChangeHandlerWrapper> OnDigitalPush { get; private set; }

        public List<InputChangeHandlerWrapper> OnDigitalRelease { get; private set; }

        /// <summary>Set by the host: 0 is low, anything else high. A rising edge runs OnDigitalPush,
        /// a falling edge OnDigitalRelease.</summary>
        public ushort Value
        {
            get { return value; }
            set
            {
                ushort level = (ushort)(value != 0 ? 1 : 0);
                if (level == this.value)
                {
                    return;
                }
                this.value = level;
                foreach (InputChangeHandlerWrapper wrapper in level == 1 ? OnDigitalPush : OnDigitalRelease)
                {
                    wrapper.Handler(new SignalEventArgs());
                }
            }
        }
    }

    /// <summary>An output; the host sees each write through ValueChanged.</summary>
    public class SplusOutput
    {
        private ushort value;

        public event Action<ushort> ValueChanged;

        public ushort Value
        {
            get { return value; }
            set
            {
                this.value = value;
                ValueChanged?.Invoke(value);
            }
        }
    }

    public class DigitalOutput : SplusOutput
    {
        public DigitalOutput(uint index, SplusObject owner)
        {
        }
    }

    public class AnalogOutput : SplusOutput
    {
        public AnalogOutput(uint index, SplusObject owner)
        {
        }
    }

    public class StringParameter
    {
        public StringParameter(uint index, SplusObject owner)
        {
            Value = string.Empty;
        }

        /// <summary>Set by the host before the module starts.</summary>
        public string Value { get; set; }
    }

    public class CrestronString
    {
        private readonly string value;

        private CrestronString(string value)
        {
            this.value = value;
        }

        public static explicit operator CrestronString(StringParameter parameter)
        {
            return new CrestronString(parameter.Value);
        }

        public SimplSharpString ToSimplSharpString()
        {
            return new SimplSharpString(value);
        }
    }

    public class SocketInfo
    {
        public SocketInfo(int count, SplusObject owner)
        {
        }

        public string ResolveHostName(string hostName)
        {
            return System.Net.Dns.GetHostAddresses(hostName)[0].ToString();
        }
    }

    public static class InitialParametersClass
    {
        public static Func<string, string> ResolveHostName;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SplusStructAttribute : Attribute
    {
        public SplusStructAttribute(int index, bool isNvram, bool isLocal)
        {
        }
    }

    public class SplusStructureBase
    {
        public SplusStructureBase(SplusObject owner)
        {
        }

        public void PopulateCustomAttributeList(bool isTopLevel)
        {
        }
    }

    public class SplusObject
    {
        public readonly Dictionary<uint, DigitalInput> m_DigitalInputList = new Dictionary<uint, DigitalInput>();
        public readonly Dictionary<uint, DigitalOutput> m_DigitalOutputList = new Dictionary<uint, DigitalOutput>();
        public readonly Dictionary<uint, AnalogOutput> m_AnalogOutputList = new Dictionary<uint, AnalogOutput>();
        public readonly Dictionary<uint, StringParameter> m_ParameterList = new Dictionary<uint, StringParameter>();
        protected SplusStructureBase NVRAM;

        public SplusObject(string instanceName, string referenceId, CrestronStringEncoding encoding)
        {
        }

        public virtual void LogosSplusInitialize()
        {
        }

        public virtual void LogosSimplSharpInitialize()
        {
        }

        public virtual object FunctionMain(object obj)
        {
            return obj;
        }

        protected SplusExecutionContext SplusThreadStartCode(SignalEventArgs args)
        {
            return new SplusExecutionContext();
        }

        protected SplusExecutionContext SplusSimplSharpDelegateThreadStartCode()
        {
            return new SplusExecutionContext();
        }

        protected SplusExecutionContext SplusFunctionMainStartCode()
        {
            return new SplusExecutionContext();
        }

        protected void ObjectCatchHandler(Exception e)
        {
            ErrorLog.Error(e.ToString());
        }

        protected void ObjectFinallyHandler()
        {
        }

        protected void ObjectFinallyHandler(SignalEventArgs args)
        {
        }
    }
}
