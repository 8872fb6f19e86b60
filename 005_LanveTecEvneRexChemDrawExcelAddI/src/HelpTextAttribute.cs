using System;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    /// <summary>
    /// This attribute provides additional text describing the command help.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    class HelpTextAttribute : Attribute
    {
        /// <summary>
        /// The group the command belongs to.
        /// </summary>
        /// <remarks>
        /// Used to format the prompt dialog with the correct buttons for the
        /// selected command.
        /// </remarks>
        public string Group { get; private set; }

        /// <summary>
        /// Additional information to display with the help information.
        /// </summary>
        public string AboutText { get; private set; }

        /// <summary>
        /// Defines the additional help text to be displayed to the user.
        /// </summary>
        /// <param name="group">The group the command belongs to.</param>
        /// <param name="abouttext">Additional information to be displayed to the user when help is requested.</param>
        public HelpTextAttribute(string group, string abouttext)
        {
            // Group selects the prompt dialog's buttons, and AboutText is shown with the help.
            // Only one is allowed per method.
            Group = group;
            AboutText = abouttext;
        }
    }
}
