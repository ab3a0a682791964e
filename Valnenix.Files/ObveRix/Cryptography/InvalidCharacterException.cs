/*
 * Thrown by String.Encrypt when its input contains a character outside the key alphabet.
 */
using System;

namespace ObveRix.Cryptography {
    class InvalidCharacterException : ArgumentException {
        public InvalidCharacterException() { }
    }
}
