/*
 * Common base of the other exceptions here, passing message and inner exception to
 * ApplicationException.
 */
using System;

class AuthenticationException : ApplicationException
{
    public AuthenticationException(string message)
        : base(message) { }

    public AuthenticationException(string message, Exception inner)
        : base(message, inner) { }
}
