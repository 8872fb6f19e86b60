namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    /// <summary>
    /// Command argument class used during command handling.
    /// </summary>
    class CommandArgs
    {
        /// <summary>
        /// Contains the arguments associated with a command.
        /// </summary>
        public object[] Args { get; private set; }

        /// <summary>
        /// Defines the contents of the command arguments supplied.
        /// </summary>
        /// <param name="args">Supporting arguments for the executing command.</param>
        public CommandArgs(object[] args)
        {
            // The array reference is stored, not copied, so later changes by the caller show
            // through Args.
            this.Args = args;
        }
    }
}
