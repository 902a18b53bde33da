// Stand-in for the shell's diagnostics library (Sage.Diagnostics), which is not here.
using System;

namespace Sage.Diagnostics
{
    /// <summary>Argument checks that name the argument and the code that checked it.</summary>
    public static class ArgumentValidator
    {
        public static void ValidateNonNullReference(object argument, string argumentName, string source)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName, String.Format("{0}: '{1}' must not be null.", source, argumentName));
            }
        }

        public static void ValidateNonEmptyString(string argument, string argumentName, string source)
        {
            ValidateNonNullReference(argument, argumentName, source);
            if (argument.Length == 0)
            {
                throw new ArgumentException(String.Format("{0}: '{1}' must not be empty.", source, argumentName), argumentName);
            }
        }
    }
}
