/*
 * Writes log messages to the OSLog default log at a level chosen per method when the system is 8.0
 * or later and no debugger is attached. Otherwise every method falls back to Console.WriteLine
 * with the bare message, without any level or prefix.
 */
using System;
using System.Diagnostics;
using CoreFoundation;
using UIKit;

namespace SolmeTix
{
    public class iOSLogService : ILogService
    {
        public void Message(string message)
        {
            // With a debugger attached, the console path is taken even on current systems.
            if (UIDevice.CurrentDevice.CheckSystemVersion(8, 0) && !Debugger.IsAttached)
                OSLog.Default.Log(message);
            else
                Console.WriteLine(message);
        }

        /// <summary>
        /// Debug and Info log at their own levels, as Debug() and Info() do; Warning and Failure
        /// both log at Info.
        /// </summary>
        public void Message(string message, LogMessageType messageType)
        {
            if (UIDevice.CurrentDevice.CheckSystemVersion(8, 0) && !Debugger.IsAttached)
            {
                // Failure adds a WARNING: prefix that Warning itself does not, matching what
                // Warn() writes.
                switch (messageType)
                {
                    case LogMessageType.Debug:
                    {
                        OSLog.Default.Log(OSLogLevel.Debug, message);
                        break;
                    }
                    case LogMessageType.Info:
                    {
                        // Info, Warning, Error and Assert replace a null message with an empty
                        // string; Debug passes null as is, and Failure turns null into just the
                        // prefix.
                        OSLog.Default.Log(OSLogLevel.Info, message ?? "");
                        break;
                    }
                    case LogMessageType.Warning:
                    {
                        OSLog.Default.Log(OSLogLevel.Info, message ?? "");
                        break;
                    }
                    case LogMessageType.Failure:
                    {
                        OSLog.Default.Log(OSLogLevel.Info, "WARNING: " + message);
                        break;
                    }
                    case LogMessageType.Error:
                    {
                        OSLog.Default.Log(OSLogLevel.Error, message ?? "");
                        break;
                    }
                    case LogMessageType.Assert:
                    {
                        OSLog.Default.Log(OSLogLevel.Fault, message ?? "");
                        break;
                    }
                    default:
                    {
                        // An unknown type drops the caller's message and logs only a fixed text at
                        // Fault level.
                        OSLog.Default.Log(OSLogLevel.Fault, "Unexpected message type");
                        break;
                    }
                }
            }
            else
                Console.WriteLine(message);
        }

        public void Debug(string message)
        {
            if (UIDevice.CurrentDevice.CheckSystemVersion(8, 0) && !Debugger.IsAttached)
                OSLog.Default.Log(OSLogLevel.Debug, message);
            else
                Console.WriteLine(message);
        }

        public void Info(string message)
        {
            if (UIDevice.CurrentDevice.CheckSystemVersion(8, 0) && !Debugger.IsAttached)
                OSLog.Default.Log(OSLogLevel.Info, message);
            else
                Console.WriteLine(message);
        }

        /// <summary>
        /// The console fallback prints no WARNING: prefix, so Warn("x") shows just x there.
        /// </summary>
        public void Warn(string message)
        {
            if (UIDevice.CurrentDevice.CheckSystemVersion(8, 0) && !Debugger.IsAttached)
                OSLog.Default.Log(OSLogLevel.Info, "WARNING: " + message);
            else
                Console.WriteLine(message);
        }

        public void Error(string message)
        {
            if (UIDevice.CurrentDevice.CheckSystemVersion(8, 0) && !Debugger.IsAttached)
                OSLog.Default.Log(OSLogLevel.Error, message);
            else
                Console.WriteLine(message);
        }

        /// <summary>
        /// Assert only logs at Fault level; it checks no condition and does not stop execution.
        /// </summary>
        public void Assert(string message)
        {
            if (UIDevice.CurrentDevice.CheckSystemVersion(8, 0) && !Debugger.IsAttached)
                OSLog.Default.Log(OSLogLevel.Fault, message);
            else
                Console.WriteLine(message);
        }
    }
}
