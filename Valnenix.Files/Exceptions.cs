/*
 * Defines exceptions rooted in TachoFileException, itself derived from ApplicationException. A
 * single catch of TachoFileException therefore handles duplicate-section, read and
 * signature-verification failures alike.
 */
using System;

namespace Valnenix.Files
{
    public class TachoFileException : ApplicationException
    {
        public TachoFileException()
        {
        }

        public TachoFileException(string message) : base(message)
        {
        }

        public TachoFileException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class DuplicateSectionException : TachoFileException
    {
        public DuplicateSectionException(string message) : base(message)
        {
        }
    }

    public class ReadFileException : TachoFileException
    {
        public ReadFileException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class VerifySignatureException : TachoFileException
    {
        public VerifySignatureException(string message) : base(message)
        {
        }

        /// <summary>
        /// Wraps the second message string in a nested VerifySignatureException and uses it as the
        /// inner exception. This gives a two-level chain without an actual caught exception.
        /// </summary>
        public VerifySignatureException(string message, string innerException) : base(message, new VerifySignatureException(innerException))
        {
        }

        public VerifySignatureException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
