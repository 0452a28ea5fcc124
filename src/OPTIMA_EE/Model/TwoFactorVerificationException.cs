/*
 * Thrown by LoginService.Login when the response has TwoFactorEnabled set, so the caller can ask
 * for a code and call UserVerification. The protected constructor rebuilds the exception from
 * serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace OPTIMA_EE.Model
{
    [Serializable]
    public class TwoFactorVerificationException : Exception
    {
        public TwoFactorVerificationException()
        {
        }

        public TwoFactorVerificationException(string message) : base(message)
        {
        }

        public TwoFactorVerificationException(string message, Exception inner) : base(message, inner)
        {
        }

        protected TwoFactorVerificationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
