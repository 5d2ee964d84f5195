/*
 * Exception type that carries only a message to the base Exception.
 */
using System;

namespace Photon.Web.Api.Client
{
    public class ApiErrorException : Exception
    {
        public ApiErrorException(string message) : base(message)
        { }
    }
}
