// Stand-in for Crestron's SIMPL# SDK (Crestron.SimplSharp): the host's classes that the project calls,
// handed on to .NET. Not Crestron's code.
using System;
using System.Threading;

namespace Crestron.SimplSharp
{
    public class SimplSharpString
    {
        private readonly string value;

        public SimplSharpString(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value;
        }
    }

    /// <summary>
    /// Writes to the console in this stub, whereas Crestron's ErrorLog writes to the processor's
    /// error log.
    /// </summary>
    public static class ErrorLog
    {
        public static void Notice(string message)
        {
            Console.WriteLine("Notice: " + message);
        }

        public static void Warn(string message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void Error(string message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    /// <summary>
    /// Empty in this stub, whereas Crestron's CCriticalSection provides Enter, Leave and TryEnter.
    /// </summary>
    public class CCriticalSection
    {
    }

    public class CEvent
    {
        private readonly AutoResetEvent handle = new AutoResetEvent(false);

        public void Close()
        {
            handle.Close();
        }

        public bool Reset()
        {
            return handle.Reset();
        }

        public bool Set()
        {
            return handle.Set();
        }

        public bool Wait(int timeOutInMs)
        {
            return handle.WaitOne(timeOutInMs);
        }
    }

    public class CMutex
    {
        private readonly Mutex mutex = new Mutex();

        public void Close()
        {
            mutex.Close();
        }

        public void ReleaseMutex()
        {
            mutex.ReleaseMutex();
        }

        public bool WaitForMutex()
        {
            return mutex.WaitOne();
        }
    }

    public delegate void CTimerCallbackFunction(object userSpecific);

    public class CTimer : IDisposable
    {
        private readonly Timer timer;

        public CTimer(CTimerCallbackFunction callback, object userSpecific, long dueTime, long repeatPeriod)
        {
            timer = new Timer(state => callback(state), userSpecific, dueTime, repeatPeriod);
        }

        public void Stop()
        {
            timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
