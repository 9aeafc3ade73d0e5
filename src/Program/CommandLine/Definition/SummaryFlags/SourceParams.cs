/*
 * Groups the resolved file arguments for six input categories, each a FileData left null until
 * assigned, and answers whether any of them found files to process.
 */
using Lanvonor.Program.CommandLine.Processing;

namespace Lanvonor.Program.CommandLine.Definition.SummaryFlags
{
    class SourceParams
    {
        public FileData Code        { get; set; }
        public FileData Preload     { get; set; }
        public FileData Force       { get; set; }
        public FileData BlockInterface    { get; set; }
        public FileData EGD         { get; set; }
        public FileData Hardware    { get; set; }

        public SourceParams()
        {
            Code = null;
            Preload = null;
            Force = null;
            BlockInterface = null;
            EGD = null;
            Hardware = null;
        }

        /// <summary>
        /// The nested tests amount to an OR: the result is true as soon as one group is non-null
        /// and its HasFiles is true, and false only when every group is null or empty. For example,
        /// only Hardware holding files still gives true.
        /// </summary>
        public bool HasFiles
        {
            get
            {
                if (Code == null || !Code.HasFiles)
                {
                    if (Preload == null || !Preload.HasFiles)
                    {
                        if (Force == null || !Force.HasFiles)
                        {
                            if (BlockInterface == null || !BlockInterface.HasFiles)
                            {
                                if (EGD == null || !EGD.HasFiles)
                                {
                                    if (Hardware == null || !Hardware.HasFiles)
                                        return (false);
                                }
                            }
                        }
                    }
                }
                return (true);
            }
        }

    }

}
