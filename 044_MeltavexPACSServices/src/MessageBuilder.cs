using System.Text;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// A utility class to organize a message and a set of arguments into a
    /// string representation. This is useful for communicating a message 
    /// to an exception, for example.
    /// </summary>
    public class MessageBuilder
    {
        /// <summary>
        /// Returns a string representation of a message and set
        /// of arguments uniquely identifying an issue within the system
        /// </summary>
        /// <param name="message">A message relating to an exception</param>
        /// <param name="args">The details within the exception</param>
        /// <returns>A string uniquely identifying the problem</returns>
        public static string MsgAndArgList(string message, object[] args)
        {
            // This starts with the message as given. A null message gives an empty builder.
            var sb = new StringBuilder(message);
            // If args is null, the message comes back unchanged. An empty array gives "msg args
            // ()".
            if (args != null)
            {
                sb.Append(" args (");
                foreach (var obj in args)
                {
                    if (obj != null)
                    {
                        // Each argument is quoted and followed by a space. For example, ("x", {1,
                        // null}) produces "x args ('1' '<null>' )".
                        sb.AppendFormat("'{0}' ", obj);
                    }
                    else
                    {
                        sb.Append("'<null>' ");
                    }
                }
                sb.Append(")");
            }
            return sb.ToString();
        }
    }
}
