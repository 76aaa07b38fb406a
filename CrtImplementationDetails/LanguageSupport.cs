/*
 * Supports module load and unload: exceptions for a failed load and for a cleanup that fails on
 * top of it, a ModuleUninitializer that runs registered handlers on domain unload or process exit,
 * and a LanguageSupport wrapping one gcroot.
 */
using System;
using System.Collections.Generic;

namespace CrtImplementationDetails
{
    internal enum Progress
    {
        None
    }

    public class ModuleLoadException : Exception
    {
        public ModuleLoadException(string message) : base(message) { }

        public ModuleLoadException(string message, Exception inner) : base(message, inner) { }
    }

    public class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// innerException carries the load error and nestedException the one thrown during cleanup,
        /// as the cleanup test in ModuleTests checks.
        /// </summary>
        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
            : base(message, innerException)
        {
            NestedException = nestedException;
        }

        public Exception NestedException { get; }
    }

    /// <summary>
    /// Calls the handlers once, newest first, when the domain unloads or the process exits.
    /// </summary>
    internal sealed class ModuleUninitializer
    {
        internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        private readonly Stack<EventHandler> handlers = new Stack<EventHandler>();

        private ModuleUninitializer()
        {
            AppDomain.CurrentDomain.DomainUnload += Uninitialize;
            AppDomain.CurrentDomain.ProcessExit += Uninitialize;
        }

        internal void AddHandler(EventHandler handler)
        {
            lock (handlers)
            {
                handlers.Push(handler);
            }
        }

        private void Uninitialize(object sender, EventArgs e)
        {
            EventHandler handler;
            while (true)
            {
                // Each pop happens under the lock but the call happens outside it, so handlers can
                // still be added meanwhile. Both events run this method, so the second finds the
                // stack empty. If a handler throws, the rest stay on the stack for a later event.
                lock (handlers)
                {
                    if (!handlers.TryPop(out handler))
                    {
                        return;
                    }
                }
                handler(sender, e);
            }
        }
    }

    internal struct LanguageSupport
    {
        internal gcroot handle;
    }

    internal class ThisModule
    {
    }
}
