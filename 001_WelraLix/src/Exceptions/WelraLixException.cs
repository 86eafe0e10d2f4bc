/*
 * An exception that carries the arguments of the failing call along with the message and inner
 * exception. Constructors append any given parameters to a private list. ToString reports the
 * innermost exception's message and stack trace, followed by each stored parameter with its index.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using WelraLix.Extensions;

namespace WelraLix.Exceptions
{
    //http://msdn.microsoft.com/en-us/library/t8xha5a9.aspx
    [Serializable]
    public class WelraLixException : Exception, ISerializable
    {
        /// <summary>
        /// Starts empty for every constructor, including the serialization constructor, which adds
        /// nothing to it.
        /// </summary>
        private List<object> _parameters = new List<object>();

        /// <summary>
        /// A null or empty array adds nothing, because HasItems returns false for both.
        /// </summary>
        void AddParameters(object[] parameters)
        {
            if (parameters.HasItems())
                _parameters.AddRange(parameters);
        }

        public WelraLixException()
            : base()
        {
        }

        public WelraLixException(params object[] parameters)
            : base()
        {
            AddParameters(parameters);
        }

        public WelraLixException(string message, params object[] parameters)
            : base(message)
        {
            AddParameters(parameters);
        }

        public WelraLixException(string message, Exception inner, params object[] parameters)
            : base(message, inner)
        {
            AddParameters(parameters);
        }

        /// <summary>
        /// Serialization Constructor
        /// </summary>
        protected WelraLixException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        /// <summary>
        /// Reports the deepest inner exception, not this one, so a FormatException wrapped by
        /// LegacyTypeConverter shows its own message and stack. A null parameter prints as 'null'
        /// and any other parameter uses its ToString, for example parameters[0]='abc'.
        /// </summary>
        public override string ToString()
        {
            Exception innermost = this.GetInnermost();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(innermost.Message);
            sb.AppendLine(innermost.StackTrace);
            if (_parameters.HasItems())
            {
                int i = 0;
                sb.AppendLine("The parameters for the method when the exception occured were:");
                foreach (object o in _parameters)
                {
                    if (o != null)
                        sb.Append($"parameters[{i}]='{o.ToString()}'\r\n");
                    else
                        sb.Append($"parameters[{i}]='null'\r\n");

                    i++;
                }
            }
            return sb.ToString();
        }
    }
}
