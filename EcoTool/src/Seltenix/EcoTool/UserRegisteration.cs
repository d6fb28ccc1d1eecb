using Seltenix.StarGate.SDK;
using Seltenix.StarGate.StarGatePrivate;
using NUnit.Framework;
using System;

namespace Seltenix.EcoTool
{
    /// <summary>
    /// Validate the use and se the appropriate UI for user registration
    /// </summary>
    class UserRegisteration
    {

        /// <summary>
        /// Check if the user is registered by checking the registry
        /// </summary>
        /// <returns>True if the user is valide, false if a new user needs to be created</returns>
        public static bool IsRegistered()
        {
            string loginName;
            string password;
            string alias;
            Guid diagGuid;
            try
            {
                // Only whether this call throws RegisterUserException matters here, and the out
                // values are discarded. Any other exception type reaches the caller rather than
                // returning false.
                Network.GetRegisteredUser(out loginName, out password, out alias, out diagGuid);
            }
            catch (RegisterUserException ex)
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Make sure the username is valid
        /// </summary>
        /// <param name="username">username typed into a username field</param>
        /// <returns>true for a valid username, false for an invalid one</returns>
        public static bool ValidateUsername(string username, out string result)
        {

            // A null username throws here instead of returning false. Length is checked before
            // spaces, so "a b" reports the length message.
            if (username.Length < 4)
            {
                result = "Username must be at least 4 characters.";
                return false;
            }

            // Only the plain space character is rejected; tabs and other whitespace pass.
            if (username.Contains(" "))
            {
                result = "Username cannot contain a space.";
                return false;
            }      

            result = "OK";
            return true;

        }

        /// <summary>
        /// Make sure the password is valid
        /// </summary>
        /// <param name="password">password typed into a password field</param>
        /// <returns>true for a valid password, false for an invalid one</returns>
        public static bool ValidatePassword(string password, out string result)
        {

            // The same rules apply as for usernames, with a minimum of 6.
            if (password.Length < 6)
            {
                result = "Password must be at least 6 characters.";
                return false;
            }

            if (password.Contains(" "))
            {
                result = "Password cannot contain a space.";
                return false;
            }

            result = "OK";
            return true;

        }
    }
}
