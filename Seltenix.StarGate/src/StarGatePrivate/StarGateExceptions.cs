/*
 * Defines the StarGate API's exceptions. Every type here derives from StarGateException, and
 * StarGateException derives from Exception. A caller can therefore catch all of them through one
 * base type, or pick out a single kind. No type adds members of its own. Each constructor only
 * passes its message, and its inner exception where it takes one, on to the base constructor.
 */
using System;

namespace Seltenix.StarGate.StarGatePrivate
{
    /// <summary>
    /// Exceptions raised by the StarGate API.
    /// </summary>
    public class StarGateException : Exception
    {
        /// <summary>
        /// The message-only form leaves InnerException null.
        /// </summary>
        public StarGateException(string message) : base(message) { }
        /// <summary>
        /// This form keeps the original exception as InnerException, so its type and stack stay
        /// available to handlers.
        /// </summary>
        public StarGateException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Invoke.Call throws this when the HTTP exchange fails, with the WebException as inner
    /// exception.
    /// </summary>
    public class StarGateWebServicesException : StarGateException
    {
        public StarGateWebServicesException(string message) : base(message) { }
        public StarGateWebServicesException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// This type has only the constructor that takes an inner exception, so it always carries the
    /// exception that caused it.
    /// </summary>
    public class StarGateCallProcessException : StarGateException
    {
        public StarGateCallProcessException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// This type and the ones down to BufferSizeException can be built from a message only. None of
    /// them has a constructor that takes an inner exception.
    /// </summary>
    public class StarGatePatchFileNotFoundException : StarGateException
    {
        public StarGatePatchFileNotFoundException(string message) : base(message) { }
    }

    public class StarGatePatchHelperFileNotFoundException : StarGateException
    {
        public StarGatePatchHelperFileNotFoundException(string message) : base(message) { }
    }

    public class InvalidStarGateUrlExpressionException : StarGateException
    {
        public InvalidStarGateUrlExpressionException(string message) : base(message) { }
    }

    public class InvalidStarGateConfigurationException : StarGateException
    {
        public InvalidStarGateConfigurationException(string message) : base(message) { }
    }

    public class RegisterUserException : StarGateException
    {
        public RegisterUserException(string message) : base(message) { }
    }

    public class NullException : StarGateException
    {
        public NullException(string message) : base(message) { }
    }

    public class NotAdministratorException : StarGateException
    {
        public NotAdministratorException(string message) : base(message) { }
    }

    public class BufferSizeException : StarGateException
    {
        public BufferSizeException(string message) : base(message) { }
    }

    /// <summary>
    /// Enqueue failures can be raised with or without a causing exception.
    /// </summary>
    public class EnqueueException : StarGateException
    {
        public EnqueueException(string message) : base(message) { }
        public EnqueueException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// From here to FileCreationException, each type requires an inner exception.
    /// XmlValidationException, which also has a message-only form, is the one exception.
    /// </summary>
    public class OverwriteBufferException : StarGateException
    {
        public OverwriteBufferException(string message, Exception inner) : base(message, inner) { }
    }

    public class AppendBufferException : StarGateException
    {
        public AppendBufferException(string message, Exception inner) : base(message, inner) { }
    }

    public class CompressionException : StarGateException
    {
        public CompressionException(string message, Exception inner) : base(message, inner) { }
    }

    public class DecompressionException : StarGateException
    {
        public DecompressionException(string message, Exception inner) : base(message, inner) { }
    }

    public class XmlPacketCreationException : StarGateException
    {
        public XmlPacketCreationException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// SchemaVerify.VerifyXml throws this when throwOnError is true. Its inner exception is the
    /// XmlException for xml that is not well formed, or the XmlSchemaValidationException for a
    /// schema mismatch.
    /// </summary>
    public class XmlValidationException : StarGateException
    {
        public XmlValidationException(string message) : base(message) { }
        public XmlValidationException(string message, Exception inner) : base(message, inner) { }
    }

    public class FileCreationException : StarGateException
    {
        public FileCreationException(string message, Exception inner) : base(message, inner) { }
    }
}
