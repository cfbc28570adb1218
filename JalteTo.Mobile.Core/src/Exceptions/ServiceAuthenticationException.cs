/*
 * Exception type carrying an optional Content string; the parameterless constructor leaves Content
 * null, and neither constructor sets a message.
 */
using System;
namespace JalteTo.Mobile.Core.Exceptions
{
    public class ServiceAuthenticationException : Exception
    {
        public string Content { get; }

        public ServiceAuthenticationException()
        {
        }

        public ServiceAuthenticationException(string content)
        {
            Content = content;
        }
    }
}
