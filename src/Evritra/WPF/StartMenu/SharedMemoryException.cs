/*
 * An exception type of its own whose three constructors pass the message and inner exception
 * straight on to ApplicationException.
 */
using System;
using System.IO.MemoryMappedFiles;

namespace Evritra.WPF.StartMenu
{
    [Serializable]
    public class SharedMemoryException : System.ApplicationException
    {
        public SharedMemoryException() { }
        public SharedMemoryException(string message) : base(message) { }
        public SharedMemoryException(string message, System.Exception inner) : base(message, inner) { }
    }
}
